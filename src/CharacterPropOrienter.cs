/*
 * Each frame copies `match`'s world rotation onto this object, leaving its position alone.
 */
using UnityEngine;

public class CharacterPropOrienter : MonoBehaviour
{
    public Transform match;

    private void Start()
    {

    }

    private void Update()
    {
        transform.rotation = match.rotation;
    }
}
