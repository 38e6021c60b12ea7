/*
 * Holds the parts an NPC face can show: a mesh with local position, rotation and scale for each
 * mouth, eyebrow and eye. It also holds the face routines for conversation, for rest and for each
 * emotion.
 */
using UnityEngine;

public class FaceData : ScriptableObject
{
    public MeshTransform[] mouths;
    public MeshTransform[] eyebrows;
    public MeshTransform[] eyes;
    public string replaceThis;
    public string withThis;
    public FaceRoutine conversationRoutine;
    public FaceRoutine neutralRoutine;
    public FaceRoutine[] emotion;
    public GameObject replacementHelper_forEyesAndMouths;
    [System.Serializable]
    public class MeshTransform
    {
        public Mesh mesh;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        /// <summary>
        /// A single uniform scale factor, where 1 means unscaled.
        /// </summary>
        public float localScale = 1;
    }

    public enum MouthType
    {
        mouth0,
        mouth1,
        mouth2,
        mouth3,
        mouth4,
        mouth5,
        mouth6,
        mouth7,
        mouth8,
        mouth9,
        mouth10,
        mouth11,
        mouth12,
        mouth13,
        mouth14,
        mouth15
    }
    public enum EyeType
    {
        eye0,
        eye1,
        eye2,
        eye3,
        eye4,
        eye5,
    }

}
