/*
 * Pulses the object's uniform scale each frame as offset + multiplier × amplitude × sin(ySpeed ×
 * t). With offset 1, multiplier 0.1 and amplitude 1, the scale swings between 0.9 and 1.1.
 */
using UnityEngine;

public class SinScaleAnimate : MonoBehaviour
{
    public bool useUnscaledTime;

    public float amplitude = 1;
    public float ySpeed = 1;

    public float val;
    public float time;
    public float multiplier;

    public float offset;

    private void Do() {
        val = amplitude * Mathf.Sin(ySpeed * Timey());
        transform.localScale = GetScale();
    }

    public void Update() {
        Do();
    }

    Vector3 GetScale() {
        float cScale = offset + val * multiplier;
        return Vector3.one * cScale;
    }

    float Timey() {
        if (!useUnscaledTime) {
            return Time.time;
        }
        else {
            return Time.unscaledTime;
        }
    }
}
