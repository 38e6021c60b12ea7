/*
 * Holds save data for per-region world objects and the logic that drives them: groups of
 * collectable mystery cans, discovery entries, dropped pickups and reconstitooter processing
 * queues. DiscoveryItem_Data and ReconstitooterData live in lists on WorldManager and are looked
 * up by string id. A missing discovery entry is rebuilt from the library, while a reconstitooter
 * must be added explicitly. DiscoveryObject is the authored definition whose triggers and repeats
 * schedule its saved entry. MysteryCanGroup rebuilds its cans from a scene prefab on load and
 * hands each live can to a MysteryCanInWorld, which reports collection back so the group can
 * record it and fade its effects when empty.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Prime31.ZestKit;
using TownProjects;
using UnityEngine.Events;

namespace RegionData
{
    [System.Serializable]
    public class MysteryCanGroup : SaveableClass
    {
        public int prefabIndex;
        public bool[] present;

        /// <summary>
        /// Refills the group with numberOfCans cans, all present, discarding the previous flags.
        /// </summary>
        public void Spawn(int numberOfCans)
        {
            present = new bool[numberOfCans];

            for (int i = 0; i < present.Length; i++)
            {
                present[i] = true;
            }

        }

        /// <summary>
        /// Ignores out-of-range prefab indexes. The flag array is resized to the prefab's current
        /// can count, the prefab is instantiated, and each child found by index is shown or hidden
        /// from its flag. Shown cans get Init so that collecting them reports back to this group.
        /// </summary>
        public void SceneLoad(SceneInfo si)
        {
            if (prefabIndex.OutOfRange(si.mysteryCanGroupPrefabs.Length))
                return;


            int canAmount = si.mysteryCanGroupPrefabs[prefabIndex].transform.Find("cans").childCount;

            this.present = present.ResizeArray(canAmount);


            GameObject sizedCanGrp = GameObject.Instantiate(si.mysteryCanGroupPrefabs[prefabIndex]);


            for (int i = 0; i < present.Length; i++)
            {
                // Builds the child path from the index; for example, i = 3 gives "cans/can (3)".
                // Children missing from the prefab are skipped.
                string findThis = "cans/can (0)".Replace("0", i.ToString());

                Transform trans = sizedCanGrp.transform.Find(findThis);
                if (trans == null)
                    continue;

                GameObject go = trans.gameObject;

                go.SetActive(present[i]);
                if (!go.activeSelf)
                    continue;

                var ts = go.GetComponent<MysteryCanInWorld>();

                ts.Init(this, i);
            }

        }
        /// <summary>
        /// Expects the can to sit two levels under the group root (can, cans, group). When the last
        /// can goes, the group's particle system stops and its splodge child shrinks to zero
        /// through a ZestKit tween with duration 1.
        /// </summary>
        public void CanCollected(Transform transform, int canIndex)
        {
            present[canIndex] = false;

            if (NumPresent() == 0)
            {
                var canGroup = transform.parent.parent;

                GameObject sparkle = canGroup.GetComponentInChildren<ParticleSystem>().gameObject;
                sparkle.GetComponent<ParticleSystem>().Stop();

                canGroup.Find("splodge").ZKlocalScaleTo(Vector3.zero, 1).start();
            }
        }



        /// <summary>
        /// prefabIndex must be a valid index into si.mysteryCans_spawnOnDayOne.
        /// </summary>
        public bool DayOne(SceneInfo si)
        {
            return si.mysteryCans_spawnOnDayOne[prefabIndex];
        }

        /// <summary>
        /// Sets the prefab index and returns this, so creation and Init can be chained.
        /// </summary>
        public MysteryCanGroup Init(int i)
        {
            prefabIndex = i;
            return this;
        }

        /// <summary>
        /// A group that was never spawned (null flags) counts as empty.
        /// </summary>
        public int NumPresent()
        {
            if (present == null)
            {
                return 0;
            }

            int count = 0;

            for (int i = 0; i < present.Length; i++)
            {
                if (present[i])
                    count++;
            }

            return count;
        }

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.RegionDataMysteryCanGroup_Save().Save(this);
        }

    }



    [System.Serializable]
    public class DiscoveryItem_Data : SaveableClass
    {
        public string id;

        public bool seen;
        public ActiveState state = ActiveState.inactive;
        public OobletsTime activeTime;

        public CollectableItem resourceIfApplicable;


        /// <summary>
        /// Both lookup caches are NonSerialized, so they start empty after loading and the lookup
        /// runs again once.
        /// </summary>
        [NonSerialized]
        private DiscoveryObject discoveryObject_cached;

        [NonSerialized]
        private bool discoveryObjectIsMissing;


        /// <summary>
        /// Searches WorldManager.discoveryItems in order. If the id is absent but the library
        /// defines it, a new entry is appended through Init, an error is logged, and the recursive
        /// call then finds it. An id unknown to the library logs an error and returns null.
        /// </summary>
        public static DiscoveryItem_Data Get(string id)
        {
            for (int i = 0; i < WorldManager.I().discoveryItems.Count; i++)
            {
                if (WorldManager.I().discoveryItems[i].id == id)
                    return WorldManager.I().discoveryItems[i];
            }

            //if failed, make new
            var disc = DiscoveryObject.Get(id);
            if (disc != null)
            {
                Init(DiscoveryObject.Get(id));
                Debug.LogError("couldn't find, but can create" + id);
                return Get(id);
            }

            Debug.LogError("couldn't find " + id);
            return null;
        }
        /// <summary>
        /// Caches the library lookup and remembers a miss, so an unknown id is not searched again
        /// for this object.
        /// </summary>
        public DiscoveryObject GetDiscoveryObject()
        {
            if (discoveryObjectIsMissing)
            {
                return null;
            }

            if (discoveryObject_cached == null)
            {
                discoveryObject_cached = DiscoveryObject.Get(id);

                if (discoveryObject_cached == null)
                {
                    discoveryObjectIsMissing = true;
                }
            }
            return discoveryObject_cached;
        }
        /// <summary>
        /// Replaces the whole list with fresh entries, one per library discovery, each starting
        /// active only when its definition's dayOne is set.
        /// </summary>
        public static void DayOne()
        {
            WorldManager.I().discoveryItems = new List<DiscoveryItem_Data>();

            for (int i = 0; i < DiscoveryLibrary.Get().discoveries.Length; i++)
            {
                Init(DiscoveryLibrary.Get().discoveries[i]);
            }
        }
        /// <summary>
        /// Appends to WorldManager.discoveryItems, which must already exist. It does not check for
        /// an existing entry with the same id.
        /// </summary>
        public static DiscoveryItem_Data Init(DiscoveryObject source)
        {
            DiscoveryItem_Data obj = new DiscoveryItem_Data();

            obj.id = source.id;

            obj.state = source.dayOne ? ActiveState.active : ActiveState.inactive;

            obj.seen = false;

            WorldManager.I().discoveryItems.Add(obj);
            return obj;
        }

        /// <summary>
        /// triggerHours is multiplied by 60 before OffsetFromNow, so 3 hours passes 180.
        /// </summary>
        public void DelayActive(int triggerHours)
        {
            state = ActiveState.activeIfDate;
            activeTime = OobletsTime.OffsetFromNow(60 * triggerHours);
        }

        /// <summary>
        /// Picks one random resource on the first call and keeps it until Repeat clears it; the
        /// integer Random.Range excludes its upper bound, so the index stays within the array. For
        /// one specific item, null is returned while no unlearned partial recipe exists, but the
        /// pick is kept.
        /// </summary>
        public CollectableItem Resource()
        {
            if (resourceIfApplicable == null)
            {
                var resources = GetDiscoveryObject().resources;
                resourceIfApplicable = resources[UnityEngine.Random.Range(0, resources.Length)];
            }

            if (resourceIfApplicable.referenceUUID == "1095dad8cf820c24a8ecaf76a7295f1a") //arcane jeremy
            {
                if (InventoryManager.I().GetUnlearnedPartialRecipe() == null)
                {
                    return null;
                }
            }

            return resourceIfApplicable;

        }

        public enum ActiveState
        {
            inactive = 0,
            active = 1,
            activeIfDate = 2
        }

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.RegionDataDiscoveryItem_Data_Save().Save(this);
        }
    }

    [System.Serializable]
    public class DiscoveryObject
    {
        public string id;

        [TextArea]
        public string[] texts;

        public bool permanent;
        public bool dayOne;
        public bool repeat;
        public bool readOnlyOnce;
        /// <summary>
        /// Id of another discovery whose sighting schedules this one through OtherItemSeen.
        /// </summary>
        public string triggeredBy;

        public bool mesh_vertical;
        public float meshSize = 4f;

        public int renderTextMode = -1; //defaults to -1 to mean use the main flag

        /// <summary>
        /// Range from which a delay in hours is drawn and rounded whenever this discovery is
        /// scheduled.
        /// </summary>
        public NumberLibrary.MinMax triggerHours_range;

        public DiscoveryType discoveryType;
        public enum DiscoveryType
        {
            discovery = 0,
            resource = 1,
            container = 2,
            comment = 3
        }

        public CollectableItem[] resources;

        public static DiscoveryObject Get(string _id)
        {
            return Get(DiscoveryLibrary.Get(), _id);
        }
        /// <summary>
        /// Linear search in which the first matching id wins; null means not found.
        /// </summary>
        public static DiscoveryObject Get(DiscoveryLibrary lib, string _id)
        {
            for (int i = 0; i < lib.discoveries.Length; i++)
            {
                if (lib.discoveries[i].id == _id)
                {
                    return lib.discoveries[i];
                }
            }
            return null;
        }


        /// <summary>
        /// Reacts only when otherID equals triggeredBy and leaves an already active entry alone.
        /// Otherwise the saved entry becomes active after a random delay drawn from
        /// triggerHours_range.
        /// </summary>
        public void OtherItemSeen(string otherID)
        {
            if (triggeredBy != otherID)
                return;

            DiscoveryItem_Data data = DiscoveryItem_Data.Get(id);

            if (data.state == DiscoveryItem_Data.ActiveState.active)
                return;

            data.DelayActive(Mathf.RoundToInt(triggerHours_range.Get()));
        }

        /// <summary>
        /// For repeating discoveries, resets seen, reschedules after a fresh random delay and
        /// clears the resource so that Resource picks a new one.
        /// </summary>
        public void Repeat()
        {
            if (!repeat)
                return;

            DiscoveryItem_Data data = DiscoveryItem_Data.Get(id);


            data.seen = false;
            data.DelayActive(Mathf.RoundToInt(triggerHours_range.Get()));
            data.resourceIfApplicable = null;
        }
    }

    [System.Serializable]
    public class BackgroundPickupGroup : SaveableClass
    {
        public CollectableItem itm;
        public Vector3 position;
        public int quantity;

        public BackgroundPickupGroup() { }

        public BackgroundPickupGroup(CollectableItem _itm, Vector3 _position, int _quantity)
        {
            itm = _itm;
            position = _position;
            quantity = _quantity;
        }

        /// <summary>
        /// When loading into dungeon charting
        /// </summary>
        public void Spawn()
        {

            // Passes the stored item, quantity and position to PickupSpawner; the remaining
            // arguments are fixed.
            PickupSpawner.I().ItemExplosion_New(itm, quantity, position, 0f, SceneTag.notApplicable, false, 1f, true);
        }

        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.RegionDataBackgroundPickupGroup_Save().Save(this);
        }
    }

    [System.Serializable]
    public class ReconstitooterData : SaveableClass
    {
        public string identifier;
        public List<CollectableItem> processingItems;
        public float currentItem_progress;
        /// <summary>
        /// Fractional progress toward the next slurry unit, kept separately from the current item's
        /// progress.
        /// </summary>
        public float slurryBuffer;
        public int slurry;

        public event Action OnProcessItem;
        public event Action OnAddSlurry;

        /// <summary>
        /// Queues the item at the back and logs a general stat, plus reconstitootedACan for one
        /// specific item, then raises OnProcessItem.
        /// </summary>
        public void ProcessItem(CollectableItem template)
        {
            if (processingItems == null)
                processingItems = new List<CollectableItem>();

            processingItems.Add(template);

            if (template.referenceUUID == "0aeb9d3a37f04964198633c3cea10d3c")
                Stats.Statistics.I().LogAction(Stats.ActionType.reconstitootedACan, 1);

            Stats.Statistics.I().LogAction(Stats.ActionType.reconstitootedAmItem, 1);

            if (OnProcessItem != null)
                OnProcessItem();
        }

        /// <summary>
        /// Only the front item advances, and amt is added to both its progress and the slurry
        /// buffer. Example with slurryValue 2.5 and amt 1 per tick: ticks one and two each fill the
        /// buffer to 1 and add a slurry, then tick three finishes the item (progress 3) and its
        /// buffer of 1 exceeds 0.9, giving a third slurry. Progress past the item's value is
        /// dropped when it resets to 0.
        /// </summary>
        public void Tick(float amt)
        {
            if (processingItems == null || processingItems.Count == 0)
                return;

            var topItem = processingItems[0];

            currentItem_progress += amt;

            slurryBuffer += amt;

            if (currentItem_progress >= topItem.slurryValue)
            {
                processingItems.RemoveAt(0);
                currentItem_progress = 0;

                UI_NewReconstitooter.RefreshIfInstanced(true);

                // Finishing an item rounds a buffer above 0.9 up to one slurry; a smaller partial
                // buffer is discarded.
                if (slurryBuffer > 0.9f)
                {
                    AddSlurry();
                }
                slurryBuffer = 0;
            }

            // Pays out a full unit accumulated mid-item right away.
            if (slurryBuffer >= 1)
            {
                AddSlurry();
            }
        }

        /// <summary>
        /// Resets the buffer, increments slurry, refreshes any open reconstitooter UI and raises
        /// OnAddSlurry.
        /// </summary>
        private void AddSlurry()
        {
            slurryBuffer = 0;
            slurry++;

            UI_NewReconstitooter.RefreshIfInstanced(false);


            if (OnAddSlurry != null)
                OnAddSlurry();

        }

        /// <summary>
        /// Treats a null list as empty and returns the first identifier match, or null.
        /// </summary>
        public static ReconstitooterData Get(string id)
        {
            for (int i = 0; i < (WorldManager.I().reconstitooters == null ? 0 : WorldManager.I().reconstitooters.Count); i++)
            {
                if (WorldManager.I().reconstitooters[i].identifier == id)
                    return WorldManager.I().reconstitooters[i];
            }

            return null;
        }

        /// <summary>
        /// Creates the list on first use and appends a new empty machine, without checking whether
        /// id is already present.
        /// </summary>
        public static ReconstitooterData Add(string id)
        {
            if (WorldManager.I().reconstitooters == null)
                WorldManager.I().reconstitooters = new List<ReconstitooterData>();

            ReconstitooterData grp = new ReconstitooterData();
            grp.identifier = id;

            WorldManager.I().reconstitooters.Add(grp);
            return grp;
        }


        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            new OobSave.RegionDataReconstitooterData_Save().Save(this);
        }
    }



    /// <summary>
    /// Interactable component on one spawned can; MysteryCanGroup.SceneLoad must call Init before
    /// the can is interacted with.
    /// </summary>
    public class MysteryCanInWorld : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// The group reference exists only at runtime and is supplied again by Init after each
        /// scene load.
        /// </summary>
        [NonSerialized]
        private MysteryCanGroup grp;
        private int canIndex;

        public void Init(MysteryCanGroup _grp, int index)
        {
            canIndex = index;
            grp = _grp;
        }

        /// <summary>
        /// Offers nothing when garbage collection is toggled off or the can is already collected.
        /// For the first button it sets the pickup animation, a 0.4 delay, a cost of 2 energy and
        /// CollectTrash as the completion callback.
        /// </summary>
        public void DetermineAction(PlayerInteraction i)
        {
            if (!SystemToggle.Get().collectGarbage)
                return;

            if (!grp.present[canIndex])
                return;

            if (i.btnPress == 0)
            {
                i.animationTag = PlayerAnimationLibrary.Get().pickupTrashAnimation;
                i.SetDelay(0.4f);
                i.completeAction += CollectTrash;
                i.energyCost = 2f;
            }
        }

        /// <summary>
        /// Updates the group before deactivating, since CanCollected walks up from this transform.
        /// It then grants one TrashItem, plays a harvest sound and logs the cleanup stat.
        /// </summary>
        private void CollectTrash(PlayerInteraction i)
        {
            grp.CanCollected(transform, canIndex);

            gameObject.SetActive(false);

            InventoryManager.PlayerInventoryGetItem(FullItemLibrary.Get().GetItem("TrashItem"), true, 0, 1);
            AudioLibrary.Get().harvest.PlayRandom();

            Stats.Statistics.I().LogAction(Stats.ActionType.cleanedUpTrash, 1);
        }

        /// <summary>
        /// Depends only on the global toggle, not on whether this can is still present.
        /// </summary>
        public bool CanBeInteractedWith()
        {
            return SystemToggle.Get().collectGarbage;
        }

        public string[] FetchHeaders()
        {
            return new string[0];
        }
    }
}
