/*
 * Poses the player's arms for a worn item and, for binoculars, keeps the item between the hands.
 * Start locks the binocular or lantern bones to fixed rotations through OffsetCharacterJoint
 * components, adding a component where a bone has none. OnRemove disables those same components.
 * The lantern uses only the right-side bones. PC picks the UI player or the world player by the
 * object's layer, so the same item works on both.
 */
using UnityEngine;

public class PlayerCharacterClothingAction : MonoBehaviour
{
    public WearableType wearableType;

    public Vector3 offset;

    void Start()
    {
        OnWear();
    }

    public enum WearableType { none, binoccular, lantern }

    void OnWear()
    {
        // An exception here is logged, but it skips the remaining FreezeRotation calls for this
        // item.
        try
        {
            switch (wearableType)
            {
                case WearableType.binoccular:
                    // Left and right values mirror each other by flipping the sign of y and z.
                    FreezeRotation("LeftArm", -5.9f, 12.38f, -42.4f);
                    FreezeRotation("RightArm", -5.9f, -12.38f, 42.4f);
                    FreezeRotation("LeftForeArm", 63.11f, 0, -116.27f);
                    FreezeRotation("RightForeArm", 63.11f, -0, 116.27f);
                    FreezeRotation("LeftShoulder", 116.439f, -89.94f, 0);
                    FreezeRotation("RightShoulder", 116.439f, 89.94f, -0);
                    break;
                case WearableType.lantern:
                    FreezeRotation("RightArm", -5.9f, -12.38f, 42.4f);
                    FreezeRotation("RightForeArm", 63.11f, -0, 116.27f);
                    FreezeRotation("RightShoulder", 116.439f, 89.94f, -0);
                    break;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    public void OnRemove()
    {
        switch (wearableType)
        {
            case WearableType.binoccular:
                // These lists must name the same bones OnWear froze, or some of them stay locked.
                RemoveRotationFreeze(new string[]
                {
                "LeftArm", "RightArm", "LeftForeArm", "RightForeArm", "LeftShoulder", "RightShoulder"
                });
                break;
            case WearableType.lantern:
                RemoveRotationFreeze(new string[]
                {
                "RightArm", "RightForeArm", "RightShoulder"
                });
                break;
        }
    }

    void RemoveRotationFreeze(string[] joints)
    {
        foreach (var a in joints)
        {
            // Each joint is tried on its own, so a missing bone or component does not stop the
            // others from being released.
            try
            {
                PC().GetBone(a).GetComponent<OffsetCharacterJoint>().enabled = false;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    void FreezeRotation(string joint, float x, float y, float z)
    {
        Transform b = PC().GetBone(joint);
        OffsetCharacterJoint oc = b.GetComponent<OffsetCharacterJoint>();
        if (oc == null)
        {
            oc = b.gameObject.AddComponent<OffsetCharacterJoint>();
        }
        // A component disabled by an earlier OnRemove is turned back on here.
        if (!oc.enabled)
        {
            oc.enabled = true;
        }
        oc.lockToRotation = true;
        oc.rotOffset = new Vector3(x, y, z);
    }

    void Update()
    {
        switch (wearableType)
        {
            case WearableType.binoccular:
                BetweenTwoJoints("LeftHand", "RightHand");
                break;
        }
    }

    //for binocculars
    void BetweenTwoJoints(string A, string B)
    {
        Transform a = PC().GetBone(A);
        Transform b = PC().GetBone(B);
        // The world position is set to the midpoint first; offset is then added in the parent's
        // local space.
        transform.position = Vector3.Lerp(a.position, b.position, 0.5f);
        this.transform.localPosition += this.offset;
    }

    PlayerCreator PC()
    {
        //if it's in UI layer, it's for UIPlayer. otherwise, it's world player
        if (gameObject.layer == 5)
        {
            return UIPlayer.playerCreator;
        }
        return PlayerCreator.worldInstance;
    }
}
