/*
 * Asset listing ooblet species, each with a flag marking whether its seeds are done.
 */
using Prime31;
using System.Runtime.CompilerServices;
using UnityEngine;
using static Prime31.ZestKit.EaseType;

public class Tracker : ScriptableObject
{
    public TrackerObject[] trackers;

    [System.Serializable]
    public class TrackerObject
    {
        public OobletSpecies spec;
        public bool seedsDone;
    }
}
