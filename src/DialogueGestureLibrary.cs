/*
 * Lists the dialogue gestures, each an animation clip with flags for upper-body-only playback and
 * for disallowing head look. Get caches the NPC library's gesture library on first use.
 */
using UnityEngine;

public class DialogueGestureLibrary : ScriptableObject
{
    public static DialogueGestureLibrary cache;
    public Gesture[] gestures;

    public static DialogueGestureLibrary Get()
    {
        if (cache == null) {cache = NPCLibrary.Get().gestureLib;}
        return cache;
    }

    [System.Serializable]
    public class Gesture
    {
        public string name;
        public AnimationClip clip;
        public bool upperBodyOnly;
        public bool disallowHeadLook;
        public int index;

        /// <summary>
        /// Shows the index, then a colon, then the name.
        /// </summary>
        public override string ToString()
        {
            return $"{index}: {name}";
        }
    }

}
