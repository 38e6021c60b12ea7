/*
 * Describes a facial animation as separate sequences of brow indices, eye types and mouth types
 * stepped by frameRate, plus an eye scale and global eyebrow offsets. Test passes this routine to
 * every FaceAnimator that FindObjectsOfType returns, through TestThisFace.
 */
using UnityEngine;

[CreateAssetMenu]
public class FaceRoutine : ScriptableObject
{
    public int[]                        browRoutine;

    public float                        frameRate = .1f;
    public FaceData.EyeType[]                 eyeRoutine;
    public float                        eyeScaleMultiplier = 1;

    public FaceData.MouthType[]                mouthRoutine;

    public Vector3                      globalEyebrowRotationOffset;
    public Vector3                      globalEyebrowPositionOffset;

    [System.NonSerialized]
    FaceAnimator faceAnimator;

    public void Test()
    {
        FaceAnimator[] anims = FindObjectsOfType<FaceAnimator>();

        foreach (FaceAnimator a in anims)
        {
            a.TestThisFace(this);
        }
    }
}
