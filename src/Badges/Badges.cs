/*
 * Tracks badge goals and hands badges out. BadgeObject assets compute a goal (Target) and progress
 * (ValAchieved), mostly from Stats.Statistics action counts. BadgeManager keeps one BadgeState per
 * BadgeTag. It latches achieved when progress meets the goal and badgeGotten when the badge is
 * handed over. A badge that is achieved but not gotten is owed: BadgeIsAchieved and SceneWasLoaded
 * call Delivery, which waits for a quiet moment and then spawns a DeliveryOoblet carrying the tag.
 * EarnBadge_Routine marks a badge gotten and shows it with its rewards, and BadgeLibrary picks
 * which tag list is in play from the starting scenario.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Events;

namespace Badges
{
    /// <summary>
    /// Asset reached through DataLibrary that holds every BadgeObject, indexed by (int)BadgeTag in
    /// BadgeObject.Get, plus three alternative lists of tags in play.
    /// </summary>
    public class BadgeLibrary : ScriptableObject
    {
        public WishiesStore wishiesStore;
        /// <summary>
        /// Must be ordered so that badges[(int)tag] is the asset for that tag, because
        /// BadgeObject.Get indexes it directly.
        /// </summary>
        public BadgeObject[] badges;
        public QuestStatus visitTinstle;

        /// <summary>
        /// Only the list picked by Badges() is walked by BadgeManager when counting, checking or
        /// finding owed badges, so tags absent from it are never checked automatically.
        /// </summary>
        public BadgeTag[] usedBadges;
        public BadgeTag[] usedBadges_new;
        public BadgeTag[] usedBadges_new2;

        public SendableMailData[] badgeMail;

        public static BadgeLibrary Get()
        {
            return DataLibrary.Get().badgeLibrary;
        }

        /// <summary>
        /// Returns null for any badgeVersion besides the three listed cases.
        /// </summary>
        public BadgeTag[] Badges()
        {
            switch (StartingScenario.Get().badgeVersion)
            {
                case StartingScenario.BadgeVersion.versionA:
                    return usedBadges;
                case StartingScenario.BadgeVersion.versionB:
                    return usedBadges_new;
                case StartingScenario.BadgeVersion.versionC:
                    return usedBadges_new2;
                default:
                    return null;
            }
        }

        [System.Serializable]
        public class FlatReward_Sparkles
        {
            public string id;
            public Reward reward;
            public int cost;
            /// <summary>
            /// -1 leaves the entry open at any non-negative player level, since LvlUnlocked
            /// compares PlayerLevel &gt;= lockedUntilLevel.
            /// </summary>
            public int lockedUntilLevel = -1;
            public string lockedBy_id;
            public bool repeat;
            public string description;
            public string category;
            public Mesh overrideMesh;
            public float overrideMesh_sizeMultiplier = 1;

            /// <summary>
            /// Item rewards yield the item itself and recipe rewards yield the recipe's output
            /// item; a null reward or any other reward type yields null.
            /// </summary>
            public CollectableItem Item()
            {
                if (reward == null)
                    return null;

                switch (reward.rewardType)
                {
                    case Reward.RewardType.item:
                        return reward.item as CollectableItem;
                    case Reward.RewardType.recipe:
                        return (reward.item as CraftingRecipe).outItem.itm;
                }
                return null;
            }
            /// <summary>
            /// Unlike Item, this reads reward.rewardType without a null test, so reward must be
            /// set. Recipes split into blueprint or recipe by isBlueprint, and reward types not
            /// listed map to none.
            /// </summary>
            public OverallTag Tag()
            {
                switch (reward.rewardType)
                {
                    case Reward.RewardType.item:
                        return Item().overallTag;
                    case Reward.RewardType.recipe:
                        if ((reward.item as CraftingRecipe).isBlueprint)
                            return OverallTag.blueprint;
                        else
                            return OverallTag.recipe;
                    case Reward.RewardType.customUnlock:
                        return OverallTag.unlock;
                }

                return OverallTag.none;
            }

            /// <summary>
            /// Example: lockedUntilLevel 5 with PlayerLevel 4 gives false, and with PlayerLevel 5
            /// gives true.
            /// </summary>
            internal bool LvlUnlocked()
            {
                return InventoryManager.I().PlayerLevel >= lockedUntilLevel;
            }
        }

    }
}

namespace Badges
{
    [System.Serializable]
    public class BadgeState : SaveableClass
    {
        public bool achieved;
        public bool badgeGotten;

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.BadgesBadgeState_Save().Save(this);
        }
    }
}

namespace Badges
{
    /// <summary>
    /// Per-badge asset holding art, text and rewards and computing progress toward its goal.
    /// Because it is a shared asset, its queued-delivery field is shared by every caller for this
    /// badge.
    /// </summary>
    public class BadgeObject : ScriptableObject
    {
        public BadgeTag tag;
        public Sprite graphic;
        public Sprite missing_graphic;
        public Sprite solid_graphic;
        public string badgeName;
        public string progressString;
        public int amount;

        public Reward[] reward;
        /// <summary>
        /// Used instead of reward by the Reward property while the game runs with a BadgeManager
        /// present.
        /// </summary>
        public Reward[] sparklesReward;

        public string trigger_todo;
        public string reward_todo;


        /// <summary>
        /// Minimum unscaled seconds between queuing a delivery and spawning the ooblet. It is also
        /// the quiet-period buffer passed to InAppropriateTime.
        /// </summary>
        private const float DELIVERY_DELAY_IN_SECONDS = 3f;
        public const float SECONDARY_DELAY = 2f;
        /// <summary>
        /// Always the authored reward array, bypassing the play-mode swap done by Reward.
        /// </summary>
        public Reward[] ActualReward
        {
            get
            {
                return reward;
            }
        }
        public Reward[] Reward
        {
            get
            {

                // In play mode with a live BadgeManager the sparkles rewards apply, with a null
                // array returned as empty so callers can loop without a null test. In the editor,
                // or with no manager, the authored reward is returned.
                if (Application.isPlaying && BadgeManager.instance != null)
                {
                    return sparklesReward == null ? new Reward[] { } : sparklesReward;
                }
                return reward;
            }
        }

        /// <summary>
        /// Indexes the library array by the enum value, so the array order must match BadgeTag.
        /// </summary>
        public static BadgeObject Get(BadgeTag tag)
        {
            return BadgeLibrary.Get().badges[(int)tag];
        }

        /// <summary>
        /// Builds the display text by replacing [n] in progressString with either progress over
        /// target (formatted by NumberLibrary.FractionStr) or just the target. Non-empty
        /// trigger_todo or reward_todo notes are appended on new lines inside a red rich-text color
        /// tag, unless they contain "looks done".
        /// </summary>
        public string ProgressString(bool showFraction = true)
        {
            string progStr = trigger_todo;

            if (progStr.Contains("looks done"))
                progStr = "";

            string rewStr = reward_todo ?? "";

            if (rewStr.Contains("looks done"))
                rewStr = "";


            string numStr = showFraction ? NumberLibrary.FractionStr(ValAchieved(), Target()) : Target().ToString();


            if (progStr == "" && rewStr == "")
            {
                return progressString.Replace("[n]", numStr);
            }
            else
            {
                return progressString.Replace("[n]", numStr) + "\n<color=red>" + progStr + "\n" + rewStr + "</color>";
            }
        }

        /// <summary>
        /// total to be achieved
        /// </summary>
        /// <returns></returns>
        public int Target()
        {
            // oobletObtainer's goal is the length of the badge-town biome list, and homeImprover's
            // goal is 1 to pair with its 0/1 progress. Every other tag uses the authored amount.
            switch (tag)
            {
                case BadgeTag.oobletObtainer:
                    return OobletLibrary.Get().biome_badgetown.Length;
                case BadgeTag.homeImprover:
                    return 1;
                default:
                    return amount;
            }
        }

        /// <summary>
        /// Amount you've done so far
        /// </summary>
        /// <returns></returns>
        public int ValAchieved()
        {
            // Maps each tag to a progress source, mostly a lifetime action count. Several tags
            // share one counter, so harvest, cropCollector and farmingII all advance together, for
            // example. Tags not listed report 0.
            switch (tag)
            {
                case BadgeTag.harvest:
                case BadgeTag.cropCollector:
                case BadgeTag.farmingII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.harvestCrop);

                case BadgeTag.earner:
                case BadgeTag.gummyGatherer:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.moneyEarned);

                case BadgeTag.oobletHerder:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.raiseOoblet);

                case BadgeTag.yipYap:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.npcMet);

                case BadgeTag.oobletObtainer:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.raiseOoblet);

                case BadgeTag.sticker:
                case BadgeTag.friendFarmer:
                case BadgeTag.friendshipII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.friendStickerGot);

                case BadgeTag.vendingMachineMerchant:
                case BadgeTag.farmingIII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.plennysOrderComplete);

                case BadgeTag.pruneProdigy:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.tileWeeded);

                case BadgeTag.foragingFanatic:
                case BadgeTag.collectingA:
                case BadgeTag.collectingI:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.forageableCollected);

                case BadgeTag.gleamyGroupie:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.raiseOoblet_gleamy);

                case BadgeTag.savorySmith:
                case BadgeTag.craftingI:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.craftItem_edible);
                case BadgeTag.craftingII:
                case BadgeTag.craftingIII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.sellCraftedItem);

                case BadgeTag.fashionFiend:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.collectedClothing);

                case BadgeTag.homeImprover:
                    // Progress is 1 once the player house has a buildingSize of 1 or more,
                    // otherwise 0.
                    if (WorldItemManager.I().playerHouse.buildingSize < 1)
                        return 0;

                    return 1;

                case BadgeTag.accessoryAccumulator:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.collectedAccessory);

                case BadgeTag.choreographyChampion:
                case BadgeTag.dancingA:
                case BadgeTag.dancingI:
                case BadgeTag.dancingII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.winBattle);

                case BadgeTag.farmingA:
                case BadgeTag.farmingI:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.plantedSeed_all);

                case BadgeTag.oobletingA:
                case BadgeTag.oobletingI:
                case BadgeTag.oobletingII:
                case BadgeTag.oobletingIII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.scanOoblet);

                case BadgeTag.friendshipA:
                case BadgeTag.friendshipI:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.friendshipPointsEarned);

                case BadgeTag.exploring1:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.badgetownBuildingEntered);
                case BadgeTag.collectingII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.fish);
                case BadgeTag.collectingIII:
                    return Stats.Statistics.I().NumberOfRegionsCollectedForageablesFrom();
                case BadgeTag.dancingIII:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.wonTournament);
                case BadgeTag.helpingI:
                case BadgeTag.helpingII:
                case BadgeTag.helpingIII:
                    // One completed tinstle task is discounted once the openTownHall project is
                    // done. Example: 4 tasks with the hall done give 3, while 0 tasks with the
                    // hall done give -1, which the next check turns into 0.
                    int tinstleCount = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.tinstleTaskCompleted);

                    if (TownProjects.TownProject.Get(TownProjects.TownProjectTag.openTownHall).IsDone())
                        tinstleCount--;

                    if (tinstleCount != -1)
                        return tinstleCount;

                    return 0;
                case BadgeTag.exploringI:
                    return Stats.Statistics.I().GetCountOfAction(Stats.ActionType.discovery);
                case BadgeTag.exploringII:
                    // scenesWeveBeenIn is indexed by SceneTag. Progress is 1 after the fire-biome
                    // home scene has been entered.
                    if (!WorldManager.I().scenesWeveBeenIn[(int)SceneTag.fireBiome_Home])
                        return 0;
                    return 1;
                case BadgeTag.exploringIII:
                    if (!WorldManager.I().scenesWeveBeenIn[(int)SceneTag.dungeon2_4])
                        return 0;
                    return 1;

            }

            return 0;
        }

        /// <summary>
        /// Reads Reward, so in play mode it inspects the sparkles rewards rather than the authored
        /// ones.
        /// </summary>
        public bool ContainsCustomReward()
        {
            foreach (var rew in Reward)
            {
                if (rew.rewardType == global::Reward.RewardType.customUnlock)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same source as ContainsCustomReward and returns a new array, which is empty
        /// when nothing matches.
        /// </summary>
        public Reward[] CustomRewardsOnly()
        {
            List<Reward> rews = new List<Reward>();

            foreach (var rew in Reward)
            {
                if (rew.rewardType == global::Reward.RewardType.customUnlock)
                {
                    rews.Add(rew);
                }
            }


            return rews.ToArray();
        }

        /// <summary>
        /// Starts a delayed delivery of this badge unless a DeliveryOoblet already exists, a
        /// delivery for this asset is already queued, or the tag is helpingII and the player is on
        /// the player farm. Skipped calls are not retried here; SceneWasLoaded calls it again for
        /// the first owed badge.
        /// </summary>
        public void Delivery()
        {
            bool shouldDeliver = true;

            if (DeliveryOoblet.instance != null)
            {
                shouldDeliver = false;
                return;
            }

            if (mIEQueueDelivery != null)
            {
                shouldDeliver = false;
            }
            switch (tag)
            {
                case BadgeTag.helpingII:
                    {
                        if (GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm)
                        {
                            shouldDeliver = false;
                        }
                    }
                    break;
            }


            if (!shouldDeliver)
                return;

            // Storing the enumerator before starting it marks the delivery as queued, so repeat
            // calls return early. The coroutine runs on GameManager because a ScriptableObject
            // cannot host one.
            mIEQueueDelivery = QueueDeliveryOoblet(tag);

            GameManager.I().StartCoroutine(mIEQueueDelivery);
        }

        /// <summary>
        /// Reused wait object, so each frame of waiting yields the same instance.
        /// </summary>
        private WaitForEndOfFrame mWait = new WaitForEndOfFrame();

        private IEnumerator mIEQueueDelivery;

        private float mDeliveryStartTime;
        private IEnumerator QueueDeliveryOoblet(BadgeTag tag)
        {
            // Unscaled time keeps the countdown running when the time scale changes.
            mDeliveryStartTime = Time.unscaledTime;

            // Loops once per frame until at least DELIVERY_DELAY_IN_SECONDS have passed and the
            // game has stayed in its normal state, with no state change or modal opened, for that
            // long. Example: queued at t=10 with a modal opened at t=12, the spawn happens no
            // earlier than t=15.
            while (InAppropriateTime(DELIVERY_DELAY_IN_SECONDS) || (Time.unscaledTime - mDeliveryStartTime) < DELIVERY_DELAY_IN_SECONDS)
            {
                yield return mWait;
            }

            SpawnDeliveryOoblet(tag);
            // Cleared only after spawning, so Delivery refuses to queue a second delivery while
            // this one is pending.
            mIEQueueDelivery = null;
        }

        /// <summary>
        /// True when the game is not in its normal state, or fewer than buffer seconds have passed
        /// since the last state change or modal open.
        /// </summary>
        public static bool InAppropriateTime(float buffer)
        {
            return (!GameManager.I().InNormalState() || GameManager.I().GetTimeSinceLastStateChange() < buffer || GameManager.I().GetTimeSinceModalOpen() < buffer);
        }

        private void SpawnDeliveryOoblet(BadgeTag tag)
        {
            // Spawns the ooblet one unit to the player's right and converts its controller to a
            // DeliveryOoblet. Setting the static instance blocks further Delivery calls while it
            // exists, and badgeToGive tells it which badge it carries.
            OobletStats stat = OobletLibrary.Get().deliveryOoblet.GetStats();

            DeliveryOoblet.instance = stat.oobletType.SpawnOoblet(stat, Player.instance.transform.position + Vector3.right, Quaternion.identity)
                .GetComponent<OobletController>()
                .BecomeOobletOfType<DeliveryOoblet>();



            DeliveryOoblet.instance.badgeToGive = tag;
        }

        public bool IsAchieved()
        {
            // Recomputes from live counters on each call; BadgeManager latches the result in
            // BadgeState.achieved.
            return ValAchieved() >= Target();
        }

    }


}

namespace Badges
{
    using UnityEngine.Events;

    /// <summary>
    /// Persistent singleton that owns the saved BadgeState array and turns achievements into
    /// alerts, deliveries and granted badges.
    /// </summary>
    public class BadgeManager : MonoBehaviour, SaveableClass
    {
        public static BadgeManager instance;

        public BadgeState[] badgeStates;

        public int badgeGreetingsUsed;

        public const bool toggleSparkles = true;

        public List<string> recievedSparkleRewards;

        /// <summary>
        /// Lazily resolves the singleton: it reuses the stored instance, else finds one in the
        /// scene, else creates a GameObject named after the type with this component and makes it
        /// persist across scenes.
        /// </summary>
        public static BadgeManager I()
        {
            if (!instance)
            {
                instance = FindObjectOfType<BadgeManager>();
            }

            if (!instance)
            {
                instance = new GameObject().AddComponent<BadgeManager>();
                instance.gameObject.name = instance.GetType().ToString();

                instance.SingletonBehaviour();
            }

            return instance;
        }

        private void SingletonBehaviour()
        {
            DontDestroyOnLoad(gameObject); //Keep alive between scene changes.

            //Prevent duplication.
            if (FindObjectsOfType<BadgeManager>().Length != 1)
            {
                Destroy(gameObject);
            }
        }

        public bool BadgeIsGot(BadgeTag badge)
        {
            return GetBadgeState(badge).badgeGotten;
        }

        /// <summary>
        /// Latching check with side effects. The first time live progress meets the target, it
        /// shows an alert with the badge sound, sets achieved and starts delivery. Later calls
        /// return true at once without recomputing.
        /// </summary>
        public bool BadgeIsAchieved(BadgeTag badge)
        {
            var bs = GetBadgeState(badge);

            if (bs.achieved)
                return true;

            if (BadgeObject.Get(badge).IsAchieved())
            {
                UI_QueuedAlert.NewAlert_B("You've earned a new badge! Incoming...", 5, false, 0).AddSound(AudioLibrary.Get().badgeGet);
                bs.achieved = true;
                BadgeObject.Get(badge).Delivery();
            }

            return bs.achieved;
        }

        public void CompleteQuest()
        {
            var questStatus = QuestManager.I().GetQuestByData(BadgeLibrary.Get().visitTinstle.questData);

            if (questStatus != null)
            {
                QuestManager.I().CompleteQuest(questStatus);
            }
        }

        /// <summary>
        /// Marks every BadgeTag as gotten, including tags outside the active list, and logs the
        /// earned-badge stats for each one not already gotten.
        /// </summary>
        public void GetAllBadges()
        {
            badgeStates = badgeStates.ResizeArray(Enum.GetNames(typeof(BadgeTag)).Length);

            for (int i = 0; i < badgeStates.Length; i++)
            {
                GetBadge((BadgeTag)i);
            }
        }

        /// <summary>
        /// Does nothing if the visit-tinstle quest already exists; otherwise it starts that quest
        /// with NPCName.nobody as the giver.
        /// </summary>
        public void GiveVisitTinstleQuest()
        {
            var status = QuestManager.I().GetQuestByData(BadgeLibrary.Get().visitTinstle.questData);

            if (status)
                return;

            QuestManager.I().InitiateQuest(NPCName.nobody, BadgeLibrary.Get().visitTinstle);
        }

        /// <summary>
        /// Sizes badgeStates to the BadgeTag name count before indexing, so every (int)tag has a
        /// slot, and creates entries on first access. Every badge flag read and write goes through
        /// here.
        /// </summary>
        private BadgeState GetBadgeState(BadgeTag tag)
        {
            badgeStates = badgeStates.ResizeArray(Enum.GetNames(typeof(BadgeTag)).Length);

            if (badgeStates[(int)tag] == null)
            {
                badgeStates[(int)tag] = new BadgeState();
            }

            return badgeStates[(int)tag];
        }


        /// <summary>
        /// Goes through GetFirstOwedBadge, so it also runs BadgeIsAchieved's side effects for the
        /// badges it scans.
        /// </summary>
        public bool PlayerIsOwedBadge()
        {
            var lib = BadgeLibrary.Get();
            return GetFirstOwedBadge() != BadgeTag.nullBadge;
        }

        /// <summary>
        /// On each scene load, retries delivery for the first owed badge. The scan runs twice: once
        /// in PlayerIsOwedBadge and once here.
        /// </summary>
        public void SceneWasLoaded(SceneTag s)
        {
            if (PlayerIsOwedBadge())
            {
                BadgeObject.Get(GetFirstOwedBadge()).Delivery();
            }
        }

        /// <summary>
        /// Walks the active tag list in order and returns the first tag that is achieved but not
        /// yet gotten, or nullBadge. The scan can itself latch new achievements and queue
        /// deliveries.
        /// </summary>
        public BadgeTag GetFirstOwedBadge()
        {
            var lib = BadgeLibrary.Get();
            for (int i = 0; i < lib.Badges().Length; i++)
            {
                if (BadgeIsAchieved(lib.Badges()[i]) && !BadgeIsGot(lib.Badges()[i]))
                {

                    return lib.Badges()[i];
                }
            }

            return BadgeTag.nullBadge;
        }

        /// <summary>
        /// Counts only tags in the active list, so badges gotten outside it are not included.
        /// </summary>
        internal int NumberOfBadgesEarned()
        {
            var lib = BadgeLibrary.Get();

            int num = 0;
            for (int i = 0; i < lib.Badges().Length; i++)
            {
                if (BadgeIsGot(lib.Badges()[i]))
                {
                    num++;
                }
            }

            return num;
        }

        /// <summary>
        /// A badge already gotten returns without logging again. Otherwise it sets badgeGotten and
        /// logs a tag-specific earnedBadge action plus one earnedAnyBadge.
        /// </summary>
        public void GetBadge(BadgeTag badge)
        {
            if (BadgeIsGot(badge))
                return;


            GetBadgeState(badge).badgeGotten = true;
            Stats.Statistics.I().LogAction_SpecificDetails(Stats.ActionType.earnedBadge, (int)badge);
            Stats.Statistics.I().LogAction(Stats.ActionType.earnedAnyBadge, 1);

        }

        /// <summary>
        /// Skipped while MetaManager reports the game loading. Otherwise it runs BadgeIsAchieved
        /// over the active list purely for its latching, alert and delivery side effects.
        /// </summary>
        public void CheckAnyBadgeIsAchieved()
        {
            if (MetaManager.I().gameLoading)
                return;

            for (int i = 0; i < BadgeLibrary.Get().Badges().Length; i++)
            {
                BadgeIsAchieved(BadgeLibrary.Get().Badges()[i]);
            }
        }


        /// <summary>
        /// Marks the badge gotten first, then wraps it as a Reward of type badge whose quantity
        /// carries the tag's integer value, and waits on the overload that shows it.
        /// </summary>
        public IEnumerator EarnBadge_Routine(BadgeTag badgeTag)
        {
            GetBadge(badgeTag);

            var badge = BadgeObject.Get(badgeTag);


            Reward rewBadgeAsReward = new Reward();
            rewBadgeAsReward.rewardType = Reward.RewardType.badge;
            rewBadgeAsReward.quantity = (int)badgeTag;

            yield return StartCoroutine(EarnBadge_Routine(badge, rewBadgeAsReward));
        }
        /// <summary>
        /// Shows the badge reward first, followed by the badge's Reward list (the sparkles rewards
        /// in play). It then yields one frame at a time until the UI_JunkGet_Simple panel reports
        /// closed or closing.
        /// </summary>
        public IEnumerator EarnBadge_Routine(BadgeObject badge, Reward badgeAsReward)
        {
            List<Reward> rews = new List<Reward>();

            rews.Add(badgeAsReward);

            for (int i = 0; i < badge.Reward.Length; i++)
            {
                rews.Add(badge.Reward[i]);
            }


            UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(rews.ToArray(), NPCName.nobody, false);


            while (!UI_JunkGet_Simple.ClosedOrClosing()) { yield return null; }
        }


        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.BadgesBadgeManager_Save().Save(this);
        }
    }

}
