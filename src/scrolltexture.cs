/*
 * Scrolls the LineRenderer's main texture horizontally by speed units per second.
 */
using UnityEngine;

public class scrolltexture : MonoBehaviour
{
    public float speed = 10;
    Material mat;
    public LineRenderer renderer;
    private void Start()
    {
        mat = renderer.sharedMaterial;
        // Works on a copy, so other renderers sharing the original material do not scroll.
        mat = Instantiate(mat);
        renderer.sharedMaterial = mat;
    }
    void Update()
    {
        mat.mainTextureOffset += Vector2.right * speed * Time.deltaTime;
    }
}
