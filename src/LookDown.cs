using UnityEngine;

public class LookDown : MonoBehaviour
{
    public Vector3 offset;
    public float factorFromZero;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.LookAt(transform.position + Vector3.down);
        transform.rotation = transform.rotation = transform.rotation * Quaternion.Euler(offset);
        // factorFromZero of 0 resets local rotation to identity, and 1 keeps the full
        // downward-plus-offset rotation.
        transform.localRotation = Quaternion.Lerp(Quaternion.identity, transform.localRotation, factorFromZero);
    }
}
