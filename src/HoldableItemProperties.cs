/*
 * Serializable settings describing how an item is held and shown while in use.
 */
using UnityEngine;

[System.Serializable]
public class HoldableItemProperties
{
	public enum HoldType
	{
		none,
		prefab,
		mesh
	}

	public HoldType holdType;

	public GameObject prefab;

	public AnimationClip clip;

	public int holdPoseIndex;

	public string showToolRoutine;

	public float useDuration;

	public Vector3 defaultRot;

	public Vector3 defaultPos;

	public string routineName;

	public GameObject particleEffect;

	public float meshScale = 1f;

	public Vector3 holdPoseOffset;

	public string t;
}
