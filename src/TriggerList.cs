/*
 * Named player-proximity triggers kept in an asset and found by name. A trigger's area is the
 * union of spheres given by its radii. IsTriggeredNow tests the player's distance against those
 * spheres according to triggerType, and reverseTrigger can invert the test so that being outside
 * every sphere counts. A detection sets hasTriggered and records the trigger in the static
 * lastTrigger, and the once and everyEntry modes read hasTriggered to hold back repeats.
 */
using UnityEngine;

[CreateAssetMenu]
public class TriggerList : ScriptableObject
{
    public Trigger[] triggers;

    /// <summary>
    /// Shared across all lists and overwritten by whichever trigger detected last.
    /// </summary>
    public static Trigger lastTrigger;

    /// <summary>
    /// Linear search by name that returns the first match, or null if there is none.
    /// </summary>
    public Trigger Get(string n)
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            if (triggers[i].name == n)
            {
                return triggers[i];
            }
        }
        return null;
    }

    [System.Serializable]
    public class Trigger
    {
        public string name;
        public NumberLibrary.Radius[] radii;
        /// <summary>
        /// Private and not serialized, so this is runtime state only.
        /// </summary>
        bool hasTriggered;
        public Color renderColor;
        public enum TriggerType { once, everyEntry, constant};
        public Vector3 appropriateExit;
        public TriggerType triggerType;
        public bool reverseTrigger;

        //Returns true if trigger has activated
        public bool IsTriggeredNow()
        {
            // A constant trigger reports true on every check while the condition holds.
            if (this.triggerType == TriggerType.constant)
            {
                return PlayerIsInsideTrigger(reverseTrigger);
            }
            else
            if (this.triggerType == TriggerType.once)
            {
                // Once detected, a once trigger never fires again for the life of this object.
                if (hasTriggered)
                {
                    return false;
                }
                return PlayerIsInsideTrigger(reverseTrigger);
            }
            else
            if (this.triggerType == TriggerType.everyEntry)
            {
                // Re-arms once the player leaves. Trace: entering returns true; staying returns
                // false; the first check after leaving clears the flag and returns false; entering
                // again returns true.
                if (hasTriggered && PlayerIsInsideTrigger(reverseTrigger) == false)
                {
                    hasTriggered = false;
                }
                if (hasTriggered)
                {
                    return false;
                }
                return PlayerIsInsideTrigger(reverseTrigger);
            }
            return false;
        }

        private bool PlayerIsInsideTrigger(bool reverseTrigger)
        {
            if (reverseTrigger)
            {
                return PlayerIsOutsideTrigger();
            }
            else
            {
                return PlayerIsInsideTrigger();
            }
        }

        private bool PlayerIsOutsideTrigger()
        {
            // With no player, neither inside nor outside is reported, so reverse triggers do not
            // fire either.
            if (Player.instance == null) return false;
            for (int i = 0; i < radii.Length; i++)
            {
                // The comparison is strict, so a point exactly on a radius counts as outside. The
                // outside test passes only if the player is outside all spheres, so an empty radii
                // array always passes here.
                if (Vector3.Distance(radii[i].position, Player.instance.transform.position) < radii[i].radius)
                {
                    return false;
                }
            }
            hasTriggered = true;
            TriggerList.lastTrigger = this;
            return true;
        }

        private bool PlayerIsInsideTrigger()
        {
            if (Player.instance == null) return false;
            for (int i = 0; i < radii.Length; i++)
            {
                if (Vector3.Distance(radii[i].position, Player.instance.transform.position) < radii[i].radius)
                {
                    hasTriggered = true;
                    TriggerList.lastTrigger = this;
                    return true;
                }
            }
            return false;
        }
    }
}
