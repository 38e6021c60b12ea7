/*
 * Holds one camera framing as base values (orientation, zoom, pitch, twist, offset, field of view)
 * plus a nested animation whose speeds push those values forward over time. Animate adds elapsed
 * time into cameraAnimation.animationTime, and each accessor returns base plus animationTime times
 * its speed, so callers read the accessors rather than the raw fields to see the moving value.
 * HasBeenInstanced tells runtime copies apart from the asset, and MatchButDontFollow makes such a
 * copy fixed to a target's current yaw.
 */
using System;
using UnityEngine;

public class CameraSetting : ScriptableObject
{
    /// <summary>
    /// Runtime-only cache filled by HasBeenInstanced; NonSerialized keeps it out of the saved
    /// asset.
    /// </summary>
    [NonSerialized] public bool instanced;

    public float orientation;
    public float zoom;
    public float pitch;
    public float twist;
    public float height;

    public bool matchOrientationOfTarget; //if true, this camerasetting continually adjusts as its target moves around
    public bool matchScenePreferedOrientation; //doesnt work yet

    public float orientationOffsetFromTarget;
    public float positionalLerpSpeed;
    public float rotationalLerpSpeed;
    public Vector3 offset; 

    public CameraAnimation cameraAnimation;

    //directional offset
    public NumberLibrary.MinMax playerRotOffset;
    public NumberLibrary.MinMax playerPitchOffset;
    public float directionalPlayerOffset;
    public float dirSpeed;

    public float fieldOfView = 20f;

    public float shakeBlast;
    public float continuousShake;

    public bool HasBeenInstanced()
    {
        // Once the flag is set, the name check below is skipped on later calls.
        if(instanced) { return true;  }

        //deal with springcam clone bug
        if(this.name.Length <= 7) { return false; }



        // "(Clone)" is seven characters, and the length check above keeps Substring from throwing
        // on shorter names. For "Wide(Clone)" (length 11), Substring(4) gives "(Clone)", so the
        // flag is cached. A name that is exactly "(Clone)" counts as not instanced.
        if (this.name.Substring(this.name.Length - 7) == "(Clone)")
        {
            instanced = true;
            return true;
        }

        return false;
    }

    //animations
    public void Animate(float deltaTime) {
        // The check runs before the add, so time can pass the cap by up to one step. With max 2,
        // time 1.9 and delta 0.5, time becomes 2.4 and later calls do nothing.
        if (cameraAnimation.animationTime > cameraAnimation.maxAnimationTime)
            return;

        cameraAnimation.animationTime += deltaTime;
    }

    public float Pitch()
    {

        // Linear in time: pitch 10, pitchSpeed 2 and animationTime 3 give 16. At time zero the
        // base value comes back unchanged.
        return pitch +  cameraAnimation.animationTime * cameraAnimation.pitchSpeed; 


    }

    public Vector3 Offset()
    {
        // Applied per axis, so each component of offsetSpeed moves its own axis.
        return offset + cameraAnimation.animationTime * cameraAnimation.offsetSpeed;
    }

    public float FieldOfView()
    {
        return fieldOfView + cameraAnimation.animationTime * cameraAnimation.fieldOfViewSpeed;
    }

    public float Orientation()
    {
        return orientation + cameraAnimation.animationTime * cameraAnimation.orientationSpeed;
    }
    public float OrientationOffsetFromTarget()
    {
        // Uses the same orientationSpeed as Orientation, so both drift at the same rate.
        return orientationOffsetFromTarget + cameraAnimation.animationTime * cameraAnimation.orientationSpeed;
    }

    public float Twist()
    {
        return twist + cameraAnimation.animationTime * cameraAnimation.twistSpeed;
    }

    public float Zoom()
    {
        return zoom + cameraAnimation.animationTime * cameraAnimation.zoomSpeed;
    }

    /// <summary>
    /// Instantiate gives a separate object, so the edits below leave this asset alone. The copy's
    /// name ends in "(Clone)", so HasBeenInstanced reports true for it. The yaw is the target's y
    /// angle plus offset, for example 90 + 180 = 270. Turning off matchOrientationOfTarget keeps
    /// that yaw fixed as the target moves.
    /// </summary>
    public CameraSetting MatchButDontFollow(Transform target, float offset)
    {
        //a camerasetting that is the same as "this", but instead matches the target's current perspective
        CameraSetting m = Instantiate(this);
        m.orientation = target.eulerAngles.y + offset;
        m.matchOrientationOfTarget = false;
        return m;
    }

    /// <summary>
    /// Speeds are per unit of animationTime, which only Animate advances. The large default
    /// maxAnimationTime means there is in effect no cap unless it is set.
    /// </summary>
    [System.Serializable]
    public class CameraAnimation
    {
        public bool enabled;
        public float orientationSpeed;
        public float twistSpeed;
        public float zoomSpeed;
        public float fieldOfViewSpeed;
        public Vector3 offsetSpeed;
        public float pitchSpeed;
        public float animationTime;
        public float maxAnimationTime = 100000000;
    }
}
