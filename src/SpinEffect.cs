/*
 * Each frame this lifts every object in spinners along world Y and spins it about Y, while the
 * lift speed itself rises by acceleration every second.
 */
using UnityEngine;

public class SpinEffect : MonoBehaviour
{
    public GameObject[] spinners;

    Vector3 position;
    Vector3 euler;

    public float translationSpeed;
    public float rotationSpeed;
    public float acceleration;

    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // This is raised once before the loop, so every spinner moves by the same speed in this
        // frame.
        translationSpeed += Time.deltaTime * acceleration;
        for (int i = 0; i < spinners.Length; i++)
        {
            position = spinners[i].transform.position;
            euler = spinners[i].transform.eulerAngles;

            position.y += Time.deltaTime * translationSpeed;
            euler.y += Time.deltaTime * rotationSpeed;

            spinners[i].transform.position = position;
            spinners[i].transform.eulerAngles = euler;
        }
    }
}
