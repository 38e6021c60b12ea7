/*
 * Wildlands challenge data, reached through QuestLibrary: rewards, a points target for each level,
 * and challenge text.
 */
using Badges;
using TownProjects;
using UnityEngine;
using static UnlockLibrary;

public class WildlandsSystemLibrary : ScriptableObject
{
    public Reward[] rewards;
    public int[] pointsPerLevel;
    public string[] challengeHeaders;
    public string[] challengeDetails;
    public Reward fallbackReward;

    public GameObject wildlandsSign;

    /// <summary>
    /// Levels past the table reuse its last entry, so with three entries level 5 gets
    /// pointsPerLevel[2].
    /// </summary>
    internal int PointsTarget(int level)
    {
        if (level < pointsPerLevel.Length)
        {
            return pointsPerLevel[level];
        }
        return pointsPerLevel[pointsPerLevel.Length - 1];
    }

    public Reward[] customRewards;

    public static WildlandsSystemLibrary Get()
    {
        return QuestLibrary.Get().wildlandsSystemLibrary;
    }
}
