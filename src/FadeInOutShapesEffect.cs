/*
 * Pulses each white UI image's alpha along a sine of unscaled time, with each image's phase
 * shifted by index times offset.
 */
using UnityEngine;

public class FadeInOutShapesEffect : MonoBehaviour
{
    public float amplitude = 1;
    public float ySpeed = 1;
    public UnityEngine.UI.Image[] shapes;
    public float offset;

    void Update()
    {
        for (var i = 0; i < shapes.Length; i++)
        {
            float rawTime = Time.unscaledTime;
            float time = rawTime + i * offset;
            // With amplitude 1, sin = -1 gives alpha 0 and sin = 1 gives alpha 1.
            float alpha = (
               amplitude * Mathf.Sin(ySpeed * time) + 1
            ) * 0.5f;
            shapes[i].color = new Color(1,1,1,alpha);
        }
    }
}
