/*
 * On Awake, attaches a scaled drum mesh to the player's spine bone. It plays a drum sound once
 * each time the NewNewTest timer on the same object enters the range between 0 and 0.5, exclusive.
 * The drum is destroyed along with this component.
 */
using UnityEngine;

public class MusicalInstrument : MonoBehaviour
{
    public Mesh mesh;
    GameObject drum;
    NewNewTest stickBooper;
    bool booped;
    // Use this for initialization
    void Awake()
    {
        stickBooper = GetComponent<NewNewTest>();

        Transform spi = PlayerCreator.worldInstance.GetBone("Spine");

        drum = HelperMonkey.MakeMesh_CustomMaterial(mesh, GraphicsLibrary.Get().biggerSwatch);
        drum.transform.SetParent(spi, false);
        drum.transform.localScale = Vector3.one * 50f;
        drum.transform.localPosition = new Vector3(0f, -.17f, .49f);
    }

    // Update is called once per frame
    void Update()
    {
        // booped latches so the sound plays only on the first frame inside the range, and leaving
        // the range resets it for the next hit.
        if (stickBooper.time > 0 && stickBooper.time < .5f)
        {
            if (!booped)
            {
                Boop();
                booped = true;
            }
        }
        else
        {
            booped = false;
        }
    }
    void Boop()
    {
        AudioLibrary.Get().drum.Play();
    }
    private void OnDestroy()
    {
        if (drum != null)
            Destroy(drum);
    }
}
