/*
 * Data asset grouping camera settings, eases, curves and values for a named routine.
 */
using UnityEngine;
using Prime31.ZestKit;

public class CinematicEventTemplate : ScriptableObject
{
    public CameraSetting[] cameraSettings;
    public EaseType[] eases;
    public AnimationCurve[] curves;
    public float[] values;
    public string routineName = "Cemetary";
}
