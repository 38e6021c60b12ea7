/*
 * Defines one town project's costs and unlock rules and evaluates them against live game state.
 * Unlock checks read the badge count, the player level and other projects' states, and
 * GetRequirementText builds the matching player-facing text. Status comes from WorldManager's
 * per-project array, indexed by the tag. The item cost comes either from this object or from the
 * quest template's fetch subquest, and one tag has a progress counter that decides when it should
 * complete.
 */
namespace TownProjects {
    using System;
    using UnityEngine;

    [Serializable]
    public class TownProject {
        public TownProjectTag townProjectTag;
        public string projectDescription;
        public string description;
        public bool useDeposit;
        public bool hasCost;
        public bool useCostFromQuest = false;
        public int gummiesCost;
        public QuestStatus questTemplate;
        public string depositHeader = "Frunbuns repair kit";
        public string depositMessage = "Ready to repair Frunbuns?";
        public ItemLibrary.ItemAndAmountGroup itemCost;

        public TownProjectUnlockRequirement[] unlockRequirements_v2;
        public int badgeRequirementQuantity;
        public int playerLevelRequirement;

        public Vector3 positionInBadgetown_map;

        /// <summary>
        /// Counts cost lines: one for a positive gummy cost plus one per item entry, so 50 gummies
        /// and two item entries give 3, and a null item group adds nothing.
        /// </summary>
        public int NumReq() {
            int n = 0;
            if (gummiesCost > 0) n++;
            ItemLibrary.ItemAndAmountGroup costItems = ItemCost();
            n += costItems == null ? 0 : costItems.items.Length;
            return n;
        }

        public string GetRequirementText() {
            TownProjectUnlockRequirement[] requirements = this.unlockRequirements_v2;
            string text = "";
            // Lines are joined with newlines, and a requirement type with no case below adds only
            // its separating newline.
            for (int i = 0; i < requirements.Length; i++) {
                if (i != 0) text += "\n";
                switch (requirements[i]) {
                    case TownProjectUnlockRequirement.badgeQuantity:
                        // [n] is replaced with the quantity inside the rich-text tags, so a
                        // quantity of 5 shows as a bold, enlarged, coloured 5.
                        text += "• You need to earn <voffset=-0.1em><size=130%><color=#1dbb9b><b>[n]</b></color><size=100%><voffset=0em> badges before you're ready to take on this task!".Replace("[n]", badgeRequirementQuantity.ToString());
                        break;
                    case TownProjectUnlockRequirement.otherTownProject:
                        text += "todo";
                        break;
                    case TownProjectUnlockRequirement.playerLevel:
                        text += "• You need to be level <voffset=-0.1em><size=130%><color=#1dbb9b><b>[n]</b></color><size=100%><voffset=0em> before you're ready to take on this task!".Replace("[n]", playerLevelRequirement.ToString());
                        break;
                    case TownProjectUnlockRequirement.wip:
                        text += "This task is still under development (we broke it real bad)";
                        break;
                }
            }
            return text;
        }

        public bool DisplayUnlockRequirement() {
            // Only the first requirement is checked: an empty list or a leading playerLevel
            // requirement hides the display.
            if (this.unlockRequirements_v2.Length == 0) return false;
            if (this.unlockRequirements_v2[0] == TownProjectUnlockRequirement.playerLevel) return false;
            return true;
        }

        public bool IsLocked() {
            // A single unmet requirement locks the project, while an empty list or a type with no
            // case here leaves it unlocked.
            foreach (TownProjectUnlockRequirement req in unlockRequirements_v2) {
                switch (req) {
                    case TownProjectUnlockRequirement.badgeQuantity:
                        if (Badges.BadgeManager.I().NumberOfBadgesEarned() < badgeRequirementQuantity) return true;
                        break;
                    case TownProjectUnlockRequirement.custom_nullwhereTower:
                        // This requirement needs three other projects done, and the mamoonia
                        // variant below needs two of the same three.
                        if (!TownProjectState.Get(TownProjectTag.badgetownOobnetTower, true).IsDone() ||
                            !TownProjectState.Get(TownProjectTag.balloon, true).IsDone() ||
                            !TownProjectState.Get(TownProjectTag.mamooniaTower, true).IsDone()
                        ) return true;
                        break;
                    case TownProjectUnlockRequirement.custom_mamooniaTower:
                        if (!TownProjectState.Get(TownProjectTag.badgetownOobnetTower, true).IsDone() ||
                            !TownProjectState.Get(TownProjectTag.balloon, true).IsDone()
                        ) return true;
                        break;
                    case TownProjectUnlockRequirement.wip:
                        // wip always locks, whatever the other requirements say.
                        return true;
                    case TownProjectUnlockRequirement.playerLevel:
                        if (InventoryManager.I().PlayerLevel < playerLevelRequirement) return true;
                        break;
                }
            }
            return false;
        }

        public TownProjectStatus Status() {
            // The enum's integer value is used as the index, so WorldManager's array must be laid
            // out in tag order.
            return WorldManager.I().townProjects[(int)townProjectTag].Status;
        }

        public bool IsDone() {
            return Status() == TownProjectStatus.done;
        }

        public ItemLibrary.ItemAndAmountGroup ItemCost() {
            // Uses the item group of the quest template's fetchNew subquest instead of the
            // itemCost field.
            if (useCostFromQuest)
                return questTemplate.GetSubQuestOfType(SubQuest.SubQuestType.fetchNew).itemGroup;
            else
                return itemCost;
        }

        public int DoneQuantity() {
            // Only threePlennysOrders has tracked progress: the done count is the number of
            // completed Plennys orders and the target in DoQuantity is 3, while every other tag
            // reports 0 for both.
            switch (townProjectTag) {
                case TownProjectTag.threePlennysOrders:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.plennysOrderComplete, -1, null);
            }
            return 0;
        }

        public int DoQuantity() {
            switch (townProjectTag) {
                case TownProjectTag.threePlennysOrders:
                    return 3;
            }
            return 0;
        }

        public bool ShouldBeCompleted() {
            switch (townProjectTag) {
                case TownProjectTag.threePlennysOrders:
                    // With two completed orders, 2 >= 3 fails and the project is not ready, but at
                    // three it is. Every other tag returns false.
                    if (DoneQuantity() >= DoQuantity()) return true;
                    break;
            }
            return false;
        }

        public static TownProject Get(TownProjectTag tag) {
            return UnlockLibrary.Get().GetTownProject(tag);
        }
    }
}
