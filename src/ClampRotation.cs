/*
 * In LateUpdate, pulls the local rotation back whenever it strays more than the angle from
 * DataLibrary's testMaxAngleFeet away from desiredRot, which Reset captures from the current local
 * rotation.
 */
using UnityEngine;

public class ClampRotation : MonoBehaviour
{
    public Quaternion desiredRot;
    
    void Reset()
    {
        desiredRot = transform.localRotation;
    }

    void LateUpdate()
    {
       
        var maxAngle = DataLibrary.Get().testMaxAngleFeet;

        var currAngle = Quaternion.Angle(transform.localRotation, desiredRot);
        if (currAngle > maxAngle)
        {
            // Blends from desiredRot toward the current rotation by the allowed fraction, e.g. max
            // 30 and current 60 gives 0.5, about 30 degrees away.
            var clampT = maxAngle / currAngle;
            transform.localRotation = Quaternion.Lerp(desiredRot, transform.localRotation, clampT);
        }
    }
}
