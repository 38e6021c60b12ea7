/*
 * Holds per-rig animation data for ooblets. Each type keeps a stubby and a longleg variant, and
 * its getters pick one by comparing the rig type with stubbyBoy, treating any other rig type as
 * longleg. OobletAnimationGroup returns one fixed clip and a dance multiplier per rig.
 * OobletAnimationArray returns a random clip from the rig's array. OobletSpeciesJointOffsets maps
 * each retarget tag to the offset settings of one joint.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "OobletAnimationGroup", menuName = "Custom/OobletAnimationGroup", order = 1)]
[System.Serializable]
public class OobletAnimationGroup
{
    public bool isDance = false;

    public float danceMultiplier = 1;
    public float long_danceMultiplier = 1;


    public AnimationClip stubby;
    public AnimationClip longleg;

    public OobAnimationOverrideCollection stubby_override;
    public OobAnimationOverrideCollection longleg_override;


    public AnimationClip Stubby(OobletSpecies species)
    {
        bool hasOverride = stubby_override != null;
        return stubby;
    }

    public AnimationClip Longleg(OobletSpecies species)
    {
        bool hasOverride = longleg_override != null;
        return longleg;
    }

    /// <summary>
    /// Only stubbyBoy reads danceMultiplier; every other rig type reads long_danceMultiplier. Both
    /// default to 1.
    /// </summary>
    public float DanceMultiplier(OobletSpeciesData.RigType rigType)
    {
        if(rigType == OobletSpeciesData.RigType.stubbyBoy)
        {
            return danceMultiplier;
        }
        else
        {
            return long_danceMultiplier;
        }
    }


    /// <summary>
    /// Dispatches by rig: stubbyBoy goes to Stubby and every other rig type goes to Longleg, so a
    /// newly added rig type would receive the longleg clip.
    /// </summary>
    public AnimationClip Get(OobletSpeciesData.RigType rigType, OobletSpecies species)
    {
        AnimationClip ret = null;
        if(rigType == OobletSpeciesData.RigType.stubbyBoy)
        {
            ret = Stubby(species);
        }
        else{
            ret = Longleg(species);
        }
        return ret;
    }
}

[CreateAssetMenu(fileName = "OobletAnimationArray", menuName = "Custom/OobletAnimationArray", order = 1)]
[System.Serializable]
public class OobletAnimationArray
{
    public AnimationClip[] stubby;
    public AnimationClip[] longleg;

    /// <summary>
    /// Picks uniformly among the rig's clips. Random.Range with integer bounds excludes the upper
    /// bound, so an array of 3 yields index 0, 1 or 2.
    /// </summary>
    public AnimationClip Get(OobletSpeciesData.RigType rigType)
    {
        if(rigType == OobletSpeciesData.RigType.stubbyBoy)
        {
            return stubby[Random.Range(0, stubby.Length)];
        }else
        {
            return longleg[Random.Range(0, longleg.Length)];
        }
    }
}

[CreateAssetMenu(fileName = "OobletJointOffset", menuName = "Custom/OobletJointOffset", order = 1)]
[System.Serializable]
public class OobletJointAnimOffset
{
    public bool jointExists;
    public Vector3 positionMultiplier;
    public float rotationMultiplier;

    public Vector3 positionOffset;
    public Vector3 rotationOffset;


}

[CreateAssetMenu(fileName = "OobletAnimationGroup", menuName = "Custom/OobletAnimationGroup", order = 1)]
[System.Serializable]
public class OobletSpeciesJointOffsets
{
    public OobletJointAnimOffset body;
    public OobletJointAnimOffset leftLeg;
    public OobletJointAnimOffset rightLeg;
    public OobletJointAnimOffset leftArm;
    public OobletJointAnimOffset rightArm;
    public OobletJointAnimOffset leftArmB;
    public OobletJointAnimOffset rightArmB;

    public OobletJointAnimOffset leftArmC;
    public OobletJointAnimOffset rightArmC;

    public OobletJointAnimOffset leftLowerLeg;
    public OobletJointAnimOffset rightLowerLeg;
    public OobletJointAnimOffset leftFoot;
    public OobletJointAnimOffset rightFoot;

    /// <summary>
    /// Maps a retarget tag to its joint field. A tag without a case here, or a field left unset,
    /// yields null, so callers must handle a null result.
    /// </summary>
    public OobletJointAnimOffset Get(RetargetTag tag)
    {
        switch (tag)
        {

            case RetargetTag.body:
                return body;
            case RetargetTag.leftLeg:
                return leftLeg;
            case RetargetTag.leftArm:
                return leftArm;
            case RetargetTag.rightLeg:
                return rightLeg;
            case RetargetTag.rightArm:
                return rightArm;
            case RetargetTag.leftLowerLeg:
                return leftLowerLeg;
            case RetargetTag.rightLowerLeg:
                return rightLowerLeg;
            case RetargetTag.leftFoot:
                return leftFoot;
            case RetargetTag.rightFoot:
                return rightFoot;
            case RetargetTag.leftArmB:
                return leftArmB;
                case RetargetTag.leftArmC:
                return leftArmC;
            case RetargetTag.rightArmB:
                return rightArmB;
            case RetargetTag.rightArmC:
                return rightArmC;
            default:
                return null;
        }

       
    }

}
