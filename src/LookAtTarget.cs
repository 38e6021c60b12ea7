using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    public Transform target;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Turns to face target only while one is assigned.
        if(target)
        transform.LookAt(target);
    }
}
