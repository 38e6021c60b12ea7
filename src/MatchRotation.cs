using UnityEngine;

public class MatchRotation : MonoBehaviour
{
    public Transform target;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Copies world rotation each frame; throws if target is unassigned.
        transform.rotation = target.rotation;
    }
}
