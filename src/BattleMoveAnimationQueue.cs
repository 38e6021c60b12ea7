/*
 * Holds two arrays of animation clips with playback speeds. GetClips returns the stubby array for
 * ghosty rigs and the longLeg array for every other rig type.
 */
using UnityEngine;
public class BattleMoveAnimationQueue : ScriptableObject
{
	public AnimationQueueClip[] stubby;
	public AnimationQueueClip[] longLeg;

    public AnimationQueueClip[] GetClips(OobletSpeciesData.RigType rigType)
    {
        if (rigType == OobletSpeciesData.RigType.ghosty)
            return stubby;
        else
            return longLeg;
    }

	[System.Serializable]
	public class AnimationQueueClip
	{
		public AnimationClip clip;
		public float speed;
	}
}
