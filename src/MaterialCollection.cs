/*
 * A serializable group of a tagged normal material and two alternative materials.
 */
using UnityEngine;

[System.Serializable] public class MaterialCollection
{
    public string tag;
    public Material normalMaterial;
    public Material alt1;
    public Material alt2;
}
