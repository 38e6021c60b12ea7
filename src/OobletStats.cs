/*
 * Holds one ooblet's persistent state as a ScriptableObject: species, level and XP, moveset,
 * rarity, status, accessories and job timing. Clone turns a species template into an instance with
 * its own moveset, and later changes such as unlocking moves, gaining XP or swapping accessories
 * act on that instance. Status picks the behaviour RefreshBehaviour puts on the world object and,
 * for player ooblets at work, which accessories are drawn. Accessory changes end in
 * RefreshAccessoryVisuals, which rebuilds meshes under named hooks on the world object and its UI
 * copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



public class OobletStats : ScriptableObject, SaveableClass
{
	public int savedIndex {get; set;}
	public bool isSaved {get; set;}
	public void Save() { new OobSave.OobletStats_Save().Save(this);}

    /// <summary>
    /// Values are explicit and 10 is unassigned; oobcoop_new and workingAtProcessor are the two
    /// treated as assigned to a coop or processor.
    /// </summary>
    public enum Status
    {
        atHome = 0,
        following = 1,
        oobcoop = 2,
        questing = 3,
        wildOoblet = 4,
        npcfollowing = 5,
        oobcoop_new = 6,
        workingAtProcessor = 7,
        inWildlands = 8,
        atWork = 9,
        none = 11,
        nursery = 12,
    }

    /// <summary>
    /// Set only on copies made by Clone; Clone returns an instanced object unchanged, and
    /// RandomizeAccessories refuses to run until this is true.
    /// </summary>
    [HideInInspector]
    public bool hasBeenInstanced;

    public OobletSpeciesData oobletType;
    public int level;
    public int XP;
    public BattleMoveSet moveSet;
	public bool dead;
    public OobletSpeciesData.SpeciesVariation.Rarity rarity;
    
	public Status status;
	public string nickName;
    public List<OobletAccessory> accessories;
    UIOoblet[] uiOoblet;

    /// <summary>
    /// Not serialized, so it is null after loading until assigned; every method here that uses it
    /// checks for null first.
    /// </summary>
    [NonSerialized] public GameObject oobletInWorld;
	public bool seenOutsideAsHomebuddy;

    public int[] workDone;

	public bool belongsToPlayer_known;
    public bool belongsToPlayer;
	public PlayerOoblet.OobletJob job;
	public OobletsTime nextOobletJobCanBeginAt;
	public OobletsTime currentOobletJobCanEndAt;
	public SceneTag workScene;
	/// <summary>
	/// Expected range is -3 to 3 per EmbiggenedToMultiplier; 0 or anything outside that range gives
	/// a multiplier of 1.
	/// </summary>
	public int embiggened_state = 0;
    [NonSerialized] public TileStuff.TileObject_Furniture cached_coop;


    public T GetOobOfType<T>() where T : OobletBehaviour => 
		oobletInWorld == null ? null : oobletInWorld.GetComponent<T>();

    /// <summary>
    /// Unlocks the first locked move in order and returns its move object, or null when all are
    /// unlocked. It edits moveSet in place; on a cloned instance that moveset is its own copy, so
    /// the species' idealMoveSet is not changed.
    /// </summary>
    public BattleMove_New UnlockNextMove()
    {
        for (int i = 0; i < moveSet.moves.Length; i++)
        {
            if (!moveSet.moves[i].hasBeenUnlocked)
            {
                moveSet.moves[i].hasBeenUnlocked = true;
                return moveSet.moves[i].moveObj;
            }
        }
        return null;
    }

    public float ConsolationDifficulty() => ConsolationDifficulty(rarity, level);
	#region SERIALIZATION

	/// <summary>
	/// Three per level plus 20 for unusual or 40 for gleamy. A level 5 unusual gives 5*3+20 = 35; a
	/// level 10 gleamy gives 70.
	/// </summary>
	public static float ConsolationDifficulty(OobletSpeciesData.SpeciesVariation.Rarity rar, int lvl)
    {
        float rarBonus = 0;
        if(rar == OobletSpeciesData.SpeciesVariation.Rarity.unusual)
        {
            rarBonus = 20;
        }
        if(rar == OobletSpeciesData.SpeciesVariation.Rarity.gleamy)
        {
            rarBonus = 40;
        }
        return lvl * 3 + rarBonus;
    }

    /// <summary>
    /// Indexes a three-seed array by the integer rarity, so rarity must be 0, 1 or 2, matching the
    /// plain, unusual and gleamy seeds; any other value throws.
    /// </summary>
    public SeedItem GetSeed_PostBattle() => (new SeedItem[]
			{
			    oobletType.seed,
			    oobletType.unusualSeed,
			    oobletType.gleamySeed
			})[(int)rarity];

    public bool AmGleamy() => 
		rarity == OobletSpeciesData.SpeciesVariation.Rarity.gleamy;

    public bool AmUnusual() => 
		rarity == OobletSpeciesData.SpeciesVariation.Rarity.unusual;

	//muy importante
	//the answer to why oobletStats has the world oobController in it
    public OobletController OC()
    {
        if (oobletInWorld == null) { return null; }
        return oobletInWorld.GetComponent<OobletController>();
    }


    public bool AtHome() => status == Status.atHome;

    public bool AssignedToCoopOrProcessor() => status == Status.oobcoop_new || status == Status.workingAtProcessor;

	public void RemoveFromWildlands()
    {
        if (OobletManager.I().depositedOobletsInWildlands == null) { return; }
        if (OobletManager.I().depositedOobletsInWildlands.Contains(this))
        {
            OobletManager.I().depositedOobletsInWildlands.Remove(this);
        }
    }

    public bool HasFullEgo() => true;

    public void TickAccessories()
    {
        if (accessories == null) { return; }
        for (int i = 0; i < accessories.Count; i++)
        {
            accessories[i].Tick(this);
        }


    }

    public float EmbiggenedToMultiplier()
    {
        switch (embiggened_state)
        {
            case -3: return 0.4f;
            case -2: return 0.6f;
            case -1: return 0.8f;
            case 1: return 1.8000001f;
            case 2: return 2.025f;
            case 3: return 2.4f;
            default: return 1f;
        }
    }

    /// <summary>
    /// Unity gives instantiated objects a (Clone) suffix, so it is stripped before comparing with
    /// the species' idealMoveSet name; a mismatch rebuilds the moveset from idealMoveSet at the
    /// current level.
    /// </summary>
    public void OnLoad()
    {
        if (moveSet.name.Replace("(Clone)", "") != oobletType.idealMoveSet.name)
        {
            ReloadMoveset();
        }
    }

    void ReloadMoveset()
    {
        moveSet = BattleMoveSet.ClonedMoveset_Simple(oobletType.idealMoveSet, level);
    }

    /// <summary>
    /// Accessories get battle start here, and turn start in the next method, along with the
    /// battle-side ooblet; a null list skips both.
    /// </summary>
    public void OnBattleBegan(BattleOoblet onWhom_battleBoy)
    {
        if (accessories == null) { return; }
        for (int i = 0; i < accessories.Count; i++)
        {
            accessories[i].OnBattleBegan(this, onWhom_battleBoy);
        }
    }
    public void OnBattleTurnBegan(BattleOoblet onWhom_battleBoy)
    {
        if (accessories == null) { return; }
        for (int i = 0; i < accessories.Count; i++)
        {
            accessories[i].OnTurnBegan(this, onWhom_battleBoy);
        }
    }

    /// <summary>
    /// The target for the next level is read before adding. XP is capped at that target, and
    /// reaching it calls LevelUp, which resets XP to 0, so surplus is dropped and one call gains at
    /// most one level. With a target of 100, XP 90 and amt 25, XP becomes 115, is cut to 100, and
    /// the ooblet levels up with 0 XP.
    /// </summary>
    public void ApplyXPEarned(int amt)
    {
        int xpForNext = oobletType.XPTargetForNextMobletLevel(level);
        XP += amt;
        if (XP > xpForNext)
        {
            XP = xpForNext;
        }
        if (XP == xpForNext)
        {
            LevelUp();
        }
    }


    /// <summary>
    /// Runs only on an instanced copy; otherwise it warns and returns null. Types are walked by
    /// casting 0..count-1, which assumes contiguous enum values from 0. Each type that passes
    /// PercentBasedChance(0, 100) gets a random accessory from OobletLibrary, and the new list
    /// replaces the old one without OnAdd or OnRemove calls.
    /// </summary>
    public OobletStats RandomizeAccessories()
    {
        if (!hasBeenInstanced) { Debug.LogWarning("you didn't instantiate the stats first dum dum"); return null; }
        int totalAccessTypes = System.Enum.GetValues(typeof(OobletAccessory.AccessoryType)).Length;
        List<OobletAccessory> newAccessories = new List<OobletAccessory>();
        for (int i = 0; i < totalAccessTypes; i++)
        {
            bool chance = HelperMonkey.PercentBasedChance(0, 100);
            if (chance)
            {
                OobletAccessory.AccessoryType ty = (OobletAccessory.AccessoryType)i;
                newAccessories.Add(OobletLibrary.Get().RandomAccessoryOfType(ty));
            }
        }
        accessories = newAccessories;
        return this;

    }

    /// <summary>
    /// Needs a world object. After redrawing accessories it swaps the controller to the behaviour
    /// for the status; a following player ooblet is also fetched by the player with doFollow set.
    /// Other statuses keep the current behaviour.
    /// </summary>
    public void RefreshBehaviour()
    {
        if (oobletInWorld == null) { return; }
        RefreshAccessoryVisuals();
        switch (status)
        {
            default:
                break;

            case Status.atHome:
                OC().BecomeOobletOfType<HomeBuddy>();
                break;

            case Status.following:
                FollowBaby fb = OC().BecomeOobletOfType<FollowBaby>();
                if (belongsToPlayer)
                {
                    Player.instance.FetchTarget(fb);
                    fb.doFollow = true;
                }
                break;

            case Status.oobcoop_new:
            case Status.workingAtProcessor:
                OC().BecomeOobletOfType<WorkOoblet>();
                break;

        }
    }


    /// <summary>
    /// Returns null unless the status is oobcoop_new or workingAtProcessor. The first lookup is
    /// cached. If no tile is found, FindCoopOrProcessor resets status to atHome, so later calls
    /// return null without searching again.
    /// </summary>
    public TileStuff.TileObject_Furniture MyCoop()
    {
        if (AssignedToCoopOrProcessor())
        {
            if(cached_coop == null) { cached_coop = FindCoopOrProcessor(); }
            return cached_coop;
        }
        return null;
        
    }

    TileStuff.TileObject_Furniture FindCoopOrProcessor()
    {
        TileStuff.TileData tile = TileStuff.TileManager.I().FindTile(TileIsOobcoopAndThisOoblet);
        if (tile == null)
        {
            status = Status.atHome;
            return null;
        }
        return tile?.FurnitureData();
    }
    
    /// <summary>
    /// Matches a furniture tile whose item is tagged oobcoop or processor and whose
    /// oobcoop_assignedOoblets holds this exact object by reference; a null furniture, item or list
    /// counts as no match.
    /// </summary>
    bool TileIsOobcoopAndThisOoblet(TileStuff.TileData tile)
    {
        if (tile.status != TileStuff.TileStatus.furniture) { return false; }
        TileStuff.TileObject_Furniture furn = tile.FurnitureData();
        if(furn == null || furn.item == null) { return false; }
        if (!furn.item.IsTaggedAs(ItemTag.oobcoop) && !furn.item.IsTaggedAs(ItemTag.processor))
        {
            return false;
        }

        if(furn.oobcoop_assignedOoblets == null) { return false; }
        for (int i = 0; i < furn.oobcoop_assignedOoblets.Length; i++)
        {
            if(furn.oobcoop_assignedOoblets[i] == this) { return true; }
        }
        return false;

    }
    public bool EnoughEgoToBattle()
    {
        return true;
    }
    public void Revive()
    {
        dead = false;
    }
    public void FillHP()
    {
	}

	/// <summary>
	/// Null when there is no accessory list; otherwise an array, possibly empty, of the actions
	/// each accessory appended to the shared list.
	/// </summary>
	public BattleMove_New.BattleMoveAction[] AdditionalMoveActionsFromAccessory(bool unfriendlyMove)
    {
        if (accessories == null) { return null; }
        List<BattleMove_New.BattleMoveAction> l = new List<BattleMove_New.BattleMoveAction>();
        for (int i = 0; i < accessories.Count; i++)
        {
            accessories[i].GetAdditionalMoveAction(l, unfriendlyMove);
        }
        return l.ToArray();
    }

    public string[] GetWorkComment() => PlayerOoblet.OobletJob.GetWorkComment(this, job);

    public float GetAdditionalChanceOfGleamy()
    {
        float totAdditional = 0;
        for (int j = 0; j < (accessories == null ? 0 : accessories.Count); j++)
        {
            totAdditional += accessories[j].GetAdditionalChanceOfGleamy();
        }
        return totAdditional;

    }

    #endregion

    #region LEVELS
    public void LevelUp()
    {
        level++;
        XP = 0;
        Stats.Statistics.I().LogAction(Stats.ActionType.levelUpOoblet, 1);
        int targetLevel = level;
        int unlocksCount = oobletType.levelUnlocks.Length;
    }
    #endregion

    //other stuff
    #region RENDERING

    public void RefreshUIAccessories(int index)
    {
        // Never spawns a UI copy: it returns when none exist or the slot is empty, otherwise it
        // clears and re-places accessories using the current rarity's body meshes, then renders on
        // the UI layer.
        if(uiOoblet == null || uiOoblet.Length == 0)
        {
            return;
        }
        if (uiOoblet[index] == null) { return; }
        ClearAccessoryVisuals(UIOoblet(index).uiOoblet.transform);
        PlaceAccessoryVisuals(UIOoblet(index).uiOoblet.transform, oobletType.variations[(int)rarity].BodyMeshes(), true);
        UIOoblet(index).RenderOnUILayer();
    }

    //changed to index to avoid errors with the UI oobs that are spawned
    public UIOoblet UIOoblet(int index = 0, bool renderAsGleamyIfApplicable = false)
    {
        // The array gets three slots on first use, so index must be 0 to 2. Each slot is spawned
        // once; renderAsGleamyIfApplicable only affects that first spawn.
        if (uiOoblet == null || uiOoblet.Length == 0) { uiOoblet = new UIOoblet[3]; }
        if (uiOoblet[index] != null) { return uiOoblet[index]; }
        uiOoblet[index] = oobletType.SpawnUIMoblet(this, renderAsGleamyIfApplicable);
        return uiOoblet[index];
    }

    #endregion
    /// <summary>
    /// An already-instanced object returns itself, so a second Clone copies nothing. A new copy
    /// gets a random nickname, the instanced flag and its own instantiated moveset, whose (Clone)
    /// name suffix OnLoad strips.
    /// </summary>
    public OobletStats Clone()
    {
        if (hasBeenInstanced) { return this; }
        OobletStats instance = Instantiate(this);
        instance.nickName = instance.oobletType.RandomOobletName(true);
        instance.hasBeenInstanced = true;

        BattleMoveSet o = Instantiate(oobletType.idealMoveSet);
        instance.moveSet = o;

        return instance;
    }
    /// <summary>
    /// Random.Range's integer form excludes the upper bound, so rand runs from 0 to total-1. With
    /// 179, 20, 1 the total is 200: 0 to 178 gives common, 179 to 198 unusual and only 199 gleamy.
    /// All-zero weights return common.
    /// </summary>
    public static OobletSpeciesData.SpeciesVariation.Rarity GetRarLikely(int commonVal, int unusualVal, int gleamyVal)
    {
        int rand = UnityEngine.Random.Range(0, commonVal + unusualVal + gleamyVal);
        if (rand < commonVal || commonVal + unusualVal + gleamyVal == 0) { return OobletSpeciesData.SpeciesVariation.Rarity.common; }

        else
        {
            if (rand < commonVal + unusualVal) return OobletSpeciesData.SpeciesVariation.Rarity.unusual;
            else return OobletSpeciesData.SpeciesVariation.Rarity.gleamy;
        }
    }

    public static OobletSpeciesData.SpeciesVariation.Rarity GetRarLikely()
    {
        return GetRarLikely(179, 20, 1);
    }
    public void RandomizeVariation(int[] likelies)
    {
        OobletSpeciesData.SpeciesVariation.Rarity rar = GetRarLikely(likelies[0], likelies[1], likelies[2]);
        rarity = rar;

    }
    /// <summary>
    /// Returns a new array each call, so RandomizeVariation's edits do not carry over: 359 in 400
    /// common, 40 unusual, 1 gleamy.
    /// </summary>
    public static int[] GetNormalLikelies()
    {
        return new int[] { 359, 40, 1 };
    }

    /// <summary>
    /// forceGleamy is applied after forceNotGleamy and leaves only the gleamy weight, so with both
    /// set the result is gleamy.
    /// </summary>
    public void RandomizeVariation(bool forceGleamy = false, bool forceNotGleamy = false)
    {
        int[] likelies = GetNormalLikelies();
        if (forceNotGleamy)
        {
            likelies[2] = 0;
        }
        if (forceGleamy)
        {
            likelies[0] = 0;
            likelies[1] = 0;
            likelies[2] = 100;
        }
        RandomizeVariation(likelies);
    }
    #region VISUALS/ACCESSORIES/MESHES
    /// <summary>
    /// Walks types by casting 0..count-1 and empties each hook found; a missing hook is only
    /// logged. Destroy is deferred to the end of the frame, so childCount and the indices stay
    /// valid during the loop.
    /// </summary>
    public void ClearAccessoryVisuals(Transform ooblet)
    {
        int typeCount = System.Enum.GetValues(typeof(OobletAccessory.AccessoryType)).Length;
        for (int i = 0; i < typeCount; i++)
        {
            OobletAccessory.AccessoryType ty = (OobletAccessory.AccessoryType)i;
            Transform hook = GetAccessoryHook(ooblet, ty);
            if (hook != null)
            {
                int hookCount = hook.childCount;
                for (int j = 0; j < hookCount; j++)
                {
                    GameObject.Destroy(hook.GetChild(j).gameObject);
                }
            }
            else
            {
                Debug.Log("no hook found");
                Debug.Log(ooblet.gameObject.name);
            }
        }
    }

    /// <summary>
    /// customOverride lets player ooblets at work show worker gear on the world object; only UI
    /// slots 0 and 1 are refreshed.
    /// </summary>
    public void RefreshAccessoryVisuals()
    {
        if (oobletInWorld != null)
        {
            ClearAccessoryVisuals(oobletInWorld.transform);
            PlaceAccessoryVisuals(oobletInWorld.transform, oobletType.variations[(int)rarity].BodyMeshes(), true);
        }
        RefreshUIAccessories(0);
        RefreshUIAccessories(1);
    }

    public Transform GetAccessoryHook(Transform ooblet, OobletAccessory.AccessoryType type)
    {
        Transform hook = ooblet.Find("root/accessoryHooks/" + type.ToString());
        if(hook == null && type == OobletAccessory.AccessoryType.wand) { hook = ooblet.Find("root/leftArm/wand"); }
        return hook;
    }

    void MarkPlayerOoblets()
    {
        for (int i = 0; i < OobletManager.I().playerOoblets.Count; i++)
        {
            OobletManager.I().playerOoblets[i].stats.belongsToPlayer = true;
        }
    }
    /// <summary>
    /// On first use it marks the player's ooblets. Non-player ooblets get their own accessories;
    /// player ooblets in oobcoop or oobcoop_new get the worker set, the no-hand one for noHands
    /// species, and those at a processor get the processor set.
    /// </summary>
    List<OobletAccessory> GetOverrideAccesories()
    {
        if (!belongsToPlayer_known)
        {
            MarkPlayerOoblets();
            belongsToPlayer_known = true;
        }
        if (!belongsToPlayer) { return accessories; }
        switch (status)
        {
            case Status.oobcoop:
            case Status.oobcoop_new:
                return oobletType.noHands ? OobletLibrary.Get().workerAccessories_noHand : OobletLibrary.Get().workerAccessories;
            case Status.workingAtProcessor:
                return OobletLibrary.Get().processorAccessories;
            default:
                return accessories;
        }
    }
    /// <summary>
    /// Entries are skipped when null, barred from this ooblet by their transform override, or
    /// without a hook. Prefab accessories are instantiated, others are built with MakeMesh, and
    /// each is parented to the hook in local space. The last non-zero swapRootMesh picks the body
    /// mesh, 0 meaning the default. Any wand seen is stored on the object's OobletController after
    /// the loop.
    /// </summary>
    public void PlaceAccessoryVisuals(Transform ooblet, Mesh[] bodyMeshes, bool customOverride = false)
    {
        List<OobletAccessory> accessoryMeshesToUse = customOverride ? GetOverrideAccesories() : accessories;

        MeshFilter body = ooblet.transform.Find("root").GetComponent<MeshFilter>();
        int overrideIndex = 0;
        OobletAccessory wand = null;
        for (int i = 0; i < (accessoryMeshesToUse == null ? 0 : accessoryMeshesToUse.Count); i++)
        {

            OobletAccessory acc = accessoryMeshesToUse[i];
            if (acc == null) { continue; }
            if (acc.type == OobletAccessory.AccessoryType.wand) { wand = acc; }
            OobletAccessory.IndividualOobletTransformOverride individualTranformOverride = acc.CheckForTransformOverride(this);
            if (individualTranformOverride != null && individualTranformOverride.unPermittedOnThisOoblet) { continue; }
            Transform hook = GetAccessoryHook(ooblet, acc.type);
            if (hook == null)
            {
                Debug.LogWarning("no hook found " + oobletType.species.ToString() + " " + acc.name);
                continue;
            }

            GameObject ringObject;
            if (acc.usesPrefab)
            {
                ringObject = GameObject.Instantiate(acc.prefab);
                ringObject.transform.SetParent(hook, false);
            }
            else
            {
                if (acc.useReplacementTexture) { ringObject = HelperMonkey.MakeMesh(acc.mesh, acc.replacementTexture); }
                else ringObject = HelperMonkey.MakeMesh(acc.mesh);
                ringObject.transform.SetParent(hook, false);
            }


            if (individualTranformOverride != null)
            {
                if (individualTranformOverride.overrideTransform)
                {
                    individualTranformOverride.transform.ApplyLocal(ringObject.transform);
                }
                if (individualTranformOverride.swapRootMesh != 0)
                {
                    overrideIndex = individualTranformOverride.swapRootMesh;
                }
            }

        }
        if (wand)
        {
            OobletController oc = ooblet.GetComponent<OobletController>();
            if (oc != null)
            {
                oc.wornWand = wand;
            }
        }
        RenderBodyWithHiddenBits(body, overrideIndex != 0, overrideIndex, bodyMeshes);
    }
    /// <summary>
    /// Returns when there are no body meshes. toggle marks that an accessory asked for a
    /// replacement mesh. tud and legsy only hide or show antennae or tuft and keep their mesh;
    /// whirlitzer swaps the mesh and hides its spinner. The index wraps, so 3 with two meshes picks
    /// mesh 1, and 0 picks the first.
    /// </summary>
    public void RenderBodyWithHiddenBits(MeshFilter bodyMeshFilter, bool toggle, int replacementIndex, Mesh[] bodyMeshes)
    {
        if (bodyMeshes == null || bodyMeshes.Length == 0) { return; }
        if(oobletType.species == OobletSpecies.tud)
        {
            bodyMeshFilter.transform.Find("leftAntenna").gameObject.SetActive(!toggle);
            bodyMeshFilter.transform.Find("rightAntenna").gameObject.SetActive(!toggle);
            return;
        }
        if (oobletType.species == OobletSpecies.legsy)
        {
            bodyMeshFilter.transform.Find("tuft").gameObject.SetActive(!toggle);
            return;
        }
        if (oobletType.species == OobletSpecies.whirlitzer)
        {
            bodyMeshFilter.sharedMesh = bodyMeshes[replacementIndex % bodyMeshes.Length];
            bodyMeshFilter.transform.Find("whirlitzer_spinner").gameObject.SetActive(!toggle);
            return;
        }

        bodyMeshFilter.sharedMesh = bodyMeshes[replacementIndex % bodyMeshes.Length];
    }


    #endregion

    public OobletAccessory WornAccessoryOfType(OobletAccessory.AccessoryType t)
    {
        if (accessories == null) { return null; }
        for (int i = 0; i < accessories.Count; i++)
        {
            if (accessories[i].type == t) { return accessories[i]; }
        }
        return null;
    }
    /// <summary>
    /// Species asset name, rarity and each accessory's string form in list order, so equal species,
    /// rarity and ordered accessories give equal IDs.
    /// </summary>
    public string GetPortraitID()
    {
        string id = oobletType.name + rarity.ToString();
        for (int i = 0; i < accessories.Count; i++)
        {
            id += accessories[i];

        }
        return id;
    }


    /// <summary>
    /// Removes the given accessory if it is the one worn for its type; otherwise adds it, runs
    /// OnAdd, then removes any other accessory of that type. No inventory is touched.
    /// </summary>
    public void ToggleAccessory_Debug(OobletAccessory itm)
    {
        OobletAccessory existing = WornAccessoryOfType(itm.type);
        if (existing == itm)
        {
            accessories.Remove(existing);
            existing.OnRemove(this);
            RefreshAccessoryVisuals();
            return;
        }
        accessories.Add(itm);
        itm.OnAdd(this);
        if (existing != null)
        {
            accessories.Remove(existing);
            existing.OnRemove(this);

        }
        RefreshAccessoryVisuals();
    }
    /// <summary>
    /// Wearing the accessory already worn consumes nothing. Otherwise one item is consumed from
    /// fromCell, the new accessory is added, and a displaced accessory of the same type is removed
    /// and offered back to that same cell.
    /// </summary>
    public void WearAccessory(OobletAccessory itm, InventoryCell fromCell)
    {
        OobletAccessory existing = WornAccessoryOfType(itm.type);
        if (existing == itm)
        {
            return;
        }
        bool existedPreviously = false;
        if (existing != null)
        {
            existedPreviously = true;

        }
        fromCell.ConsumeOne();
        accessories.Add(itm);
        itm.OnAdd(this);
        if (existedPreviously)
        {
            accessories.Remove(existing);
            existing.OnRemove(this);
            InventoryManager.PlayerInv().AddToThisCellIfPossible(existing, fromCell);
        }
        RefreshAccessoryVisuals();
    }

    /// <summary>
    /// Unity's overloaded == makes a destroyed stats object compare equal to null, which ends the
    /// call early.
    /// </summary>
    public void UnWearAccessory(OobletAccessory acc)
    {
        if (acc == null) { return; }
        if (this == null) { return; }
        accessories.Remove(acc);
        acc.OnRemove(this);
        InventoryManager.I().playerInventory.Add(acc);
        RefreshAccessoryVisuals();
    }


	public void IncrementEgo(int amount)
	{
        //nothing lmao
	}

	//utility
	public int GetRigIndex() { return (int)oobletType.rigType; }
    public OobletSpeciesData.RigType GetRigType() { return oobletType.rigType; }
}
