/*
 * Previews meshes one at a time on this object's renderer. It steps through either allMeshes or
 * each collectable item's mesh with next and previous IMGUI buttons. Each mesh is rescaled so its
 * bounding-box diagonal is about one unit, and the current diagonal is shown in a box.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowAllMeshes : MonoBehaviour
{
    int meshIndex = 0;
    public Mesh[] allMeshes;
    public bool collectables;
    public CollectableItem[] itms;

    void Start()
    {
        if (ServiceManager.Service.CanChangeGraphicsSettings())
        {
            QualitySettings.antiAliasing = 0;
        }
        

        if (collectables)
        {
            ShowMesh(itms[meshIndex].mesh);
        }
        else
        {
            ShowMesh(allMeshes[meshIndex]);
        }
    }

    private void OnGUI()
    {

        if (collectables)
        {
            // In collectable mode, the first Text found in the scene shows the current item's name
            // on every GUI pass.
            GameObject.FindObjectOfType<Text>().text = itms[meshIndex].name;
        }

        if (GUILayout.Button("next"))
        {
            meshIndex ++;
            if (collectables)
            {
                ShowMesh(itms[meshIndex].mesh);
            }
            else
            {
                ShowMesh(allMeshes[meshIndex]);
            }

        }
        if (GUILayout.Button("previous"))
        {
            meshIndex--;
            if (collectables)
            {
                ShowMesh(itms[meshIndex].mesh);
            }
            else
            {
                ShowMesh(allMeshes[meshIndex]);
            }

        }
        GUILayout.Box(GetComponent<MeshRenderer>().bounds.size.magnitude.ToString());
    }

    void ShowMesh(Mesh m)
    {
        // A null mesh hides the renderer rather than leaving the previous mesh visible.
        if (m == null)
        {
            GetComponent<MeshRenderer>().enabled = false;
            return;
        }
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<MeshFilter>().sharedMesh = m;
        MeshRenderer rend = GetComponent<MeshRenderer>();
        // Scale is reset first so the bounds are measured at unit scale. A 4-unit diagonal then
        // gives a scale of 0.25.
        transform.localScale = Vector3.one;
        float scaleFactor = rend.bounds.size.magnitude;
        transform.localScale = Vector3.one* (1f/scaleFactor);
    }
}
