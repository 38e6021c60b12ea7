/*
 * Holds the player's persistent state: currency, energy and stamina, timed food effects, worn
 * clothing, hotbar selection, mail, and several item containers. Callers reach it through I(),
 * which finds or creates the single component, and PlayerInv(), which lazily creates the main
 * player container. Item-granting paths add to that container and then notify UI panels. Wearing
 * or removing an item that changes capacity is first checked against empty cells, and only then
 * does RefreshInventorySize resize the container. Update regenerates stamina and darkens the
 * screen every frame, while Tick(true) counts down food effects and clamps energy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour, SaveableClass
{
    /// <summary>
    /// Set by I(); Static_DebugGUI reads it directly and so can see null before I() has run.
    /// </summary>
    public static InventoryManager instance;
    /// <summary>
    /// Regenerated in Stamina() and capped at currentPlayerEnergy through StaminaCap.
    /// </summary>
    public float stamina = 100;
    public bool newFurnitureAlert = false;
    public bool newClothingAlert = false;

    /// <summary>
    /// Raw stored level; read and write through PlayerLevel, which treats 0 as 1.
    /// </summary>
    public int playerLevel = 0;

    public int playerXP = 0;

    public BattleMoveSet playerMoveSet;

    /// <summary>
    /// Index into playerInventory.itms for the highlighted hotbar slot; SelectHotbarItem keeps it
    /// within HotbarSize.
    /// </summary>
    public int selectedItem = 0;

    public int money = 0;
    public InventoryContainer playerInventory;

    /// <summary>
    /// WearItem swaps out any item already in the same wearableType slot, so adding through it
    /// keeps one item per slot; each item's increasesInventorySize adds to GetInventorySize.
    /// </summary>
    public List<WearableItem> wornItems;
    public int playerSkinIndex = 0;

    public HairMeshItem hair;
    public HairMeshItem facialHair;
    public int hairColor;
    public int eyebrowColour;
    public int facialHairColour;

    public List<OtugItem> otugs;

    /// <summary>
    /// Starts at 700. Eating clamps it to PlayerEnergySize(true), Tick clamps it to EnergyCap, and
    /// it also serves as the stamina ceiling.
    /// </summary>
    public float currentPlayerEnergy = 700;
    public string playerName = "";

    public Clubhouse playerClub;

    public List<CraftingRecipe> unlockedRecipes;

    private Material playerCharacterMaterial;
    private Texture2D playerCharacterTexture;

    public bool exhausted = false;

    public int timeSinceSlept = 0;

    public InventoryContainer clubhouseTokenInventory;

    public int wateringCanLevel;
    /// <summary>
    /// Current water in the can; FillCan sets it to the can's capacity and DepleteCan subtracts
    /// from it.
    /// </summary>
    public int water_fillLevel;

    public InventoryContainer furnitureInventory;
    public InventoryContainer decorInventory;

    public List<WearableItem> clothingInventory;
    public NumberLibrary.PlayerCharacterProperties playerCharacterProperties;

    public List<SentMail> mail2;

    /// <summary>
    /// Entry i names the container at deposits[i]; GetDeposit appends to both lists together so
    /// their indexes stay aligned.
    /// </summary>
    public List<string> depositIDs; //parallel arrays
    public List<InventoryContainer> deposits;

    /// <summary>
    /// Indexed by (int)ItemConsumeEffect and grown to the enum's length in SlotEffect; a null or
    /// IsNull() entry means that effect is inactive.
    /// </summary>
    public HarvestedItem.PlayerEffect[] playerEffectSlots;

    /// <summary>
    /// While true, Tick skips its energy clamping and closes the sleepy darkener instead.
    /// </summary>
    public static bool passingOut = false;

    private bool filterByTag;

    /// <summary>
    /// Returns the cached component, else one found in the scene, else a new GameObject named
    /// InventoryManager carrying a fresh component, so the result is never null.
    /// </summary>
    public static InventoryManager I()
    {
        if (!instance) instance = GameObject.FindObjectOfType<InventoryManager>();
        if (!instance)
        {
            instance = new GameObject().AddComponent<InventoryManager>();
            instance.gameObject.name = "InventoryManager";
        }
        return instance;
    }

    /// <summary>
    /// Keeps this object alive across scene loads, then destroys it unless exactly one GameManager
    /// exists at that moment.
    /// </summary>
    void SingletonBehaviour()
    {
        DontDestroyOnLoad(this.gameObject);
        if (FindObjectsOfType<GameManager>().Length != 1)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Maps 0 to 1 on both read and write: an unset field reads as level 1, and assigning 0 stores
    /// 1.
    /// </summary>
    public int PlayerLevel
    {
        get
        {
            return playerLevel != 0 ? playerLevel : 1;
        }
        set
        {
            playerLevel = (value == 0 ? 1 : value);
        }
    }

    private void Awake()
    {
        SingletonBehaviour();
    }

    public void SendMail(SentMail toSend)
    {
        if (mail2 == null) mail2 = new List<SentMail>();
        mail2.Add(toSend);
    }

    /// <summary>
    /// Builds a new list holding only messages whose template is not hanker, so no index shifts
    /// happen while the loop runs; a null list is left untouched.
    /// </summary>
    public void RemoveAnyUnreadHankerMail()
    {
        if (mail2 == null) return;
        List<SentMail> newMail = new List<SentMail>();
        for(int i=0; i < mail2.Count; i++)
        {
            if(mail2[i].template != SentMail.MailMessageTemplate.hanker)
            {
                newMail.Add(mail2[i]);
            }
        }
        mail2 = newMail;
    }

    /// <summary>
    /// The container is created even when itm is null; allowDuplicateRows false lets Add merge into
    /// an existing row for the same item.
    /// </summary>
    public void SendToFurnitureInventory(CollectableItem itm, int amt = 1)
    {

        if (furnitureInventory == null) furnitureInventory = new InventoryContainer();
        if (itm == null) return;
        furnitureInventory.Add(itm, amt, allowDuplicateRows: false);
    }

    public void SendToDecorInventory(CollectableItem itm, int amt = 1)
    {

        if (decorInventory == null) decorInventory = new InventoryContainer();
        if (itm == null) return;
        decorInventory.Add(itm, amt, allowDuplicateRows: false);
    }

    /// <summary>
    /// Adds one list entry per unit, so amt 3 stores three references; amt 0 or less adds nothing.
    /// </summary>
    public void SendToOtugInventory(CollectableItem itm, int amt)
    {
        if (otugs == null) otugs = new List<OtugItem>();
        for(int i=0; i<amt; i++)
        {
            otugs.Add(itm as OtugItem);
        }
    }

    /// <summary>
    /// Unlike the furniture and decor senders, no null check is made on itm before Add.
    /// </summary>
    public void SendToTokenInventory(CollectableItem itm, int amt)
    {

        if (clubhouseTokenInventory == null) clubhouseTokenInventory = new InventoryContainer();
        clubhouseTokenInventory.Add(itm, amt, allowDuplicateRows: false);
    }

    /// <summary>
    /// Always returns a container. An unknown id appends a new empty container to both lists, and
    /// the second IndexOf then finds it at the end. For example, ids ["a"] queried with "b" become
    /// ["a","b"] and deposits[1] is returned.
    /// </summary>
    public InventoryContainer GetDeposit(string depositID)
    {
        if (depositIDs == null) depositIDs = new List<string>();
        if (deposits == null) deposits = new List<InventoryContainer>();

        int index = depositIDs.IndexOf(depositID);
        if (index == -1)
        {
            //generate new deposit
            depositIDs.Add(depositID);
            deposits.Add(new InventoryContainer());

        }
        index = depositIDs.IndexOf(depositID);
        return deposits[index];
    }

    /// <summary>
    /// The Contains check stops the same wearable from being listed twice.
    /// </summary>
    public void SendToClothingInventory(CollectableItem itm)
    {
        if (clothingInventory == null) clothingInventory = new List<WearableItem>();
        if (clothingInventory.Contains(itm as WearableItem)) return;
        clothingInventory.Add(itm as WearableItem);
    }

    /// <summary>
    /// Returns water_fillLevel, not wateringCanLevel.
    /// </summary>
    public int GetWateringCanLevel()
    {
        return water_fillLevel;
    }

    /// <summary>
    /// Logs one fill to the statistics, sets the level to the can's full capacity, and shows the
    /// indicator rising from the old level over 2.5 seconds.
    /// </summary>
    public void FillCan(WateringCanItem itm)
    {
        int cap = itm.Capacity;
        Stats.Statistics.I().LogAction(Stats.ActionType.wateringCanFilled,1);

        int oldLevel = water_fillLevel;
        water_fillLevel = Mathf.RoundToInt(cap);

        UIManager.I().GetPanel<UI_FarmingIndicators>().ShowWaterLevelOnWateringCan(water_fillLevel, 2.5f, oldLevel, cap);
    }

    /// <summary>
    /// Subtracts amount from the shared fill level; capacity is only passed to the indicator, which
    /// animates over 1.5 seconds.
    /// </summary>
    public void DepleteCan(WateringCanItem itm, int amount)
    {
        int cap = itm.Capacity;

        int oldLevel = water_fillLevel;
        water_fillLevel -= amount;

        UIManager.I().GetPanel<UI_FarmingIndicators>().ShowWaterLevelOnWateringCan(water_fillLevel, 1.5f, oldLevel, cap);

    }

    /// <summary>
    /// Energy rises only for a positive PlayerEnergyInc and is clamped to PlayerEnergySize(true);
    /// for example, 690 plus 30 with a 700 ceiling gives 700. An enum value of 0 for
    /// additionalConsumeEffect means no extra effect is slotted.
    /// </summary>
    public void EatThis(HarvestedItem itm)
    {
        if (itm.PlayerEnergyInc > 0)
        {
            this.currentPlayerEnergy += itm.PlayerEnergyInc;

            if (currentPlayerEnergy >= NumberLibrary.PlayerEnergySize(true)) currentPlayerEnergy = NumberLibrary.PlayerEnergySize(true);
        }

        if(itm.additionalConsumeEffect != 0)
        {
            SlotFoodItem(itm);
        }
    }

    /// <summary>
    /// Advances the sleep counter by one and clamps energy to the same ceiling that EatThis uses.
    /// </summary>
    public void EnergyTick()
    {
        timeSinceSlept += 1;

        if (currentPlayerEnergy >= NumberLibrary.PlayerEnergySize(true)) currentPlayerEnergy = NumberLibrary.PlayerEnergySize(true);
    }

    public void SlotFoodItem(HarvestedItem itm)
    {
        SlotEffect(itm.additionalConsumeEffect, itm.additionalConsumeDuration, itm.additionalConsumeValue);
    }

    /// <summary>
    /// Resizes the array to the number of effect names so any enum value is a valid index. A new
    /// effect replaces whatever sat in its slot, so durations do not stack, and slotting
    /// incRunSpeed also clears groggy.
    /// </summary>
    public void SlotEffect(HarvestedItem.ItemConsumeEffect effect, int duration, float val)
    {
        int num = Enum.GetNames(typeof(HarvestedItem.ItemConsumeEffect)).Length;
        playerEffectSlots = HelperMonkey.ResizeArray(playerEffectSlots, num);

        HarvestedItem.PlayerEffect toSlot = new HarvestedItem.PlayerEffect();
        toSlot.duration = duration;
        toSlot.value = val;
        toSlot.isNotNull = true;
        playerEffectSlots[(int)effect] = toSlot;

        if(effect == HarvestedItem.ItemConsumeEffect.incRunSpeed)
        {
            playerEffectSlots[(int)HarvestedItem.ItemConsumeEffect.groggy] = null;
        }

    }

    /// <summary>
    /// The material is instantiated once from the library template, but its texture is reassigned
    /// and redrawn on every call.
    /// </summary>
    public Material GetPlayerCharacterMaterial()
    {
        if (playerCharacterMaterial == null) playerCharacterMaterial = Instantiate(ItemLibrary.Get().characterMaterial);
        playerCharacterMaterial.mainTexture = GetPlayerCharacterTexture();
        return playerCharacterMaterial;
    }
    /// <summary>
    /// Allocates a 1024x1024 RGBA32 texture without mipmaps only once, then has PlayerCreator
    /// redraw skin and clothing onto it on each call.
    /// </summary>
    public Texture2D GetPlayerCharacterTexture()
    {
        if (playerCharacterTexture == null)
            playerCharacterTexture = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
        PlayerCreator.RefreshSkinAndTextures(playerCharacterTexture);
        return playerCharacterTexture;
    }
    /// <summary>
    /// Gummies are recognised by asset name and go straight into the inventory without the
    /// first-time popup. Otherwise, an item the statistics say was never owned, with allowJunkGet
    /// set and the neverJunkGet flag off, is handed as a single Reward to the UI_JunkGet_Simple
    /// panel and is not added here. Every other item gets the new-item notice and is added in the
    /// given quantity.
    /// </summary>
    public static void PlayerInventoryGetItem(CollectableItem item, bool allowJunkGet = true, int variationIfApplicable = 0, int quantity = 1)
    {
        
        if(item.name == "GummiesItem")
        {
            HelperMonkey.I().GummiesGet_Player();

            PlayerInv().Add(item, quantity, allowDuplicateRows: false);
            return;
        }

        if (!Stats.Statistics.I().PlayerHasOwnedThis(item) && allowJunkGet && !DebugGUI.neverJunkGet)
        {
            Reward singleReward = new Reward();
            singleReward.rewardType = Reward.RewardType.item;
            singleReward.quantity = quantity;
            singleReward.item = item;
            UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(new Reward[1] { singleReward });
        }
        else
        {
            HelperMonkey.I().NewItemGet_Player(item, variationIfApplicable);
            PlayerInv().Add(item, quantity, allowDuplicateRows: false);
        }





    }

    /// <summary>
    /// If the loaded decor container is the very same object as the player inventory, it is
    /// replaced with an empty one so the two no longer share storage.
    /// </summary>
    public void OnLoad()
    {
        if (decorInventory == playerInventory)
            decorInventory = new InventoryContainer();
    }

    /// <summary>
    /// Reads items[0], so an empty array throws. The non-junk path grants only the first item, one
    /// unit, and only when it is a CollectableItem, while the junk path passes the whole array to
    /// the panel.
    /// </summary>
    public static void PlayerInventoryGetItems(OobletsItem[] items, bool junkGet)
    {
        OobletsItem firstItem = items[0];

        if (!junkGet)
        {
            HelperMonkey.I().NewItemGet_Player(firstItem);

            CollectableItem cItem = (firstItem as CollectableItem);

            if (cItem != null)
            {
                PlayerInv().Add(cItem, 1, allowDuplicateRows: false);
            }
        }
        else
        {

            UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(items);


        }

   

    }

    /// <summary>
    /// Returns 1 plus the slot's value as a percentage; a value of 25 gives 1.25, and an empty slot
    /// gives 1.
    /// </summary>
    public float GetFoodEffectMultiplier(HarvestedItem.ItemConsumeEffect slot)
    {
        HarvestedItem.PlayerEffect relevantEffect = HelperMonkey.SafeFetch((int)slot, this.playerEffectSlots);
        if (relevantEffect == null || relevantEffect.IsNull()) return 1;

        float result = (this.playerEffectSlots[(int)slot].value * 1f * 0.01f) + 1f;
        Debug.Log(result);
        return result;


    }

    /// <summary>
    /// Floors stamina at 0 and clears exhausted once stamina reaches a third of EnergyCap. At or
    /// above the cap it snaps to the cap, otherwise it regenerates by deltaTime times the repletion
    /// rate, but only while not sprinting. For example, a rate of 10 at 0.02 seconds per frame adds
    /// 0.2.
    /// </summary>
    void Stamina(bool sprinting = false)
    {
        if (stamina <= 0) stamina = 0;
        if (exhausted)
        {
            if (stamina >= NumberLibrary.PlayerCharacterProperties.EnergyCap() * 0.333f)
                exhausted = false;
        }

        if (stamina >= StaminaCap())
        {
            stamina = StaminaCap();
        }

        else if (!sprinting)
        {
            stamina += Time.deltaTime * NumberLibrary.Get().staminaRepletionRate;
        }

    }

    /// <summary>
    /// Copies and shuffles the partial recipes, then returns the first one not yet unlocked, giving
    /// a random unlearned recipe, or null when all are learned.
    /// </summary>
    public CraftingRecipe GetUnlearnedPartialRecipe()
    {
        List<CraftingRecipe> allPartials = HelperMonkey.ArrayToList(ItemLibrary.Get().partialRecipes);
        HelperMonkey.RandomizeList(allPartials);
        for (int i = 0; i < allPartials.Count; i++)
        {
            if (!allPartials[i].IsUnlocked()) return allPartials[i];
        }
        return null;
    }

    /// <summary>
    /// Stamina can never exceed the current energy.
    /// </summary>
    private float StaminaCap()
    {
        return currentPlayerEnergy;
    }

    /// <summary>
    /// Below 10 percent of maximum energy, the darkener is fed that band scaled to 0..1; 35 energy
    /// of 700 gives a ratio of 0.05 and a value of 0.5. At 10 percent or more it is closed.
    /// </summary>
    private void Update()
    {
        this.Stamina(Player.playerIsSprinting);
        float ratio = (currentPlayerEnergy * 1f) / (NumberLibrary.PlayerEnergySize(true) * 1f);
        float ratio2 = 0f;
        if (ratio < 0.1f)
        {
            ratio2 = ratio / 0.1f;
            UI_SleepyDarkener.Get().SetValue(ratio2);

        }

        else
        {
            UI_SleepyDarkener.CloseIfInstanced();
        }

        
    }

    /// <summary>
    /// Does nothing unless wholeTick is true; food effects still count down while passingOut is
    /// set.
    /// </summary>
    public void Tick(bool wholeTick)
    {
        if (!wholeTick) return;
        FoodEffectsTick();

        if (passingOut)
        {
            UI_SleepyDarkener.CloseIfInstanced();
            return;
        }

        // Clamps energy to EnergyCap. If the energyDeplete toggle is off, energy is refilled to
        // the cap on every tick. Energy is then floored at 0.
        int energyCap = NumberLibrary.PlayerCharacterProperties.EnergyCap();
        if (currentPlayerEnergy > energyCap) currentPlayerEnergy = energyCap;

        if (!SystemToggle.Get().energyDeplete) currentPlayerEnergy = NumberLibrary.PlayerCharacterProperties.EnergyCap();
        if (currentPlayerEnergy < 0) currentPlayerEnergy = 0;
        
    }

    /// <summary>
    /// Copies the default properties first and resizes the inventory before adding starter items,
    /// so capacity reflects those properties. A preset index of -1 means no visual preset is
    /// applied.
    /// </summary>
    public void FirstEverDay()
    {
        playerCharacterProperties = StartingScenario.Get().defaultPlayerCharacterProperties.Copy();

        if(StartingScenario.Get().playerPreset != -1)
        {
            PlayerCreator.AssignPreset(ItemLibrary.Get().playerVisPresets[StartingScenario.Get().playerPreset]);
        }
        RefreshInventorySize();
        for (int i = 0; i < StartingScenario.Get().starterItems.Length; i++)
        {
            PlayerInv().Add(StartingScenario.Get().starterItems[i], 1, allowDuplicateRows: false);
        }
    }

    /// <summary>
    /// Only these four effect slots are counted down here.
    /// </summary>
    public void FoodEffectsTick()
    {
        if (playerEffectSlots == null || playerEffectSlots.Length == 0) return;

        TickSlot(HarvestedItem.ItemConsumeEffect.decEnergyDrain);
        TickSlot(HarvestedItem.ItemConsumeEffect.incSprintDuration);
        TickSlot(HarvestedItem.ItemConsumeEffect.incRunSpeed);
        TickSlot(HarvestedItem.ItemConsumeEffect.groggy);

    }

    /// <summary>
    /// Takes one from the duration; on reaching 0 or less it clears the slot and tells the HUD. A
    /// duration of 1 therefore ends on the next whole tick.
    /// </summary>
    private void TickSlot(HarvestedItem.ItemConsumeEffect slot)
    {
        HarvestedItem.PlayerEffect relevantEffect = HelperMonkey.SafeFetch((int)slot, this.playerEffectSlots);
        if (relevantEffect == null || relevantEffect.IsNull()) return;

        relevantEffect.duration -= 1;

        if (relevantEffect.duration <= 0)
        {
            playerEffectSlots[(int)slot] = null;

            UIManager.I().GetPanel<UI_GameHUD>().EffectsChanged();

        }


    }

    public bool PlayerHasEnergy(float amt)
    {
        return currentPlayerEnergy >= amt;
    }

    /// <summary>
    /// Lazily creates the main container and flags it as the player's own.
    /// </summary>
    public static InventoryContainer PlayerInv()
    {
        if (I().playerInventory == null)
        {
            I().playerInventory = new InventoryContainer();
            I().playerInventory.isPlayerInventory = true;
        }

        return I().playerInventory;
    }

    public string SelectedItemName()
    {
        return playerInventory.itms[selectedItem].template.name;
    }

    /// <summary>
    /// Swaps item template and amount between the two cells, then refreshes UI and inventory size.
    /// </summary>
    public void TransferContents(InventoryCell a, InventoryCell b)
    {
        CollectableItem c = a.template;
        int num = a.amt;
        a.template = b.template;
        a.amt = b.amt;
        b.template = c;
        b.amt = num;
        Refresh();
    }
    /// <summary>
    /// Refuses, with an error tip and a false result, when swapping out the current item in that
    /// slot would lose more capacity than there are empty cells. When fromInventory is true, one
    /// unit is consumed before the old item is added back, which can free the cell it lands in. The
    /// size is recalculated only after the worn list changes, and the texture, hair and meshes are
    /// then updated.
    /// </summary>
    public bool WearItem(WearableItem itm, bool fromInventory = true)
    {
        if (wornItems == null) wornItems = new List<WearableItem>();
        WearableItem currentlyWorn = GetWornItemInSlot(itm.wearableProperties.wearableType);

        if (currentlyWorn != null && !CanSwapBackpack(currentlyWorn, itm))
        {
            //cannot swap this onto player if all inventory slots won't fit in the new backpack being placed on (non-ragnarokable)
            string message = "Your pockets are too full to swap this!";
            UIManager.I().GetPanel<UI_ErrorTip>().Init(message, overrideTimeoutInSeconds: -1);
            return false;
        }
        if (fromInventory)
            playerInventory.GetCellContainingItem(itm).ConsumeOne();

        if (currentlyWorn != null)
        {
            playerInventory.Add(currentlyWorn);
            wornItems.Remove(currentlyWorn);
            PlayerCreator.RemoveWearableMeshes(currentlyWorn);
        }

        wornItems.Add(itm);
        

        RefreshInventorySize();

        if (itm.IsClothing())
            GetPlayerCharacterTexture(); //force update to add texture if particular

        if (itm.wearableProperties.wearableType == WearableType.hat) PlayerCreator.RefreshHairAndHats();
        PlayerCreator.AttachWearableMeshes(itm);

        return true;
    }

    /// <summary>
    /// Removes only the first otug whose move equals the given move, and logs an error if the list
    /// is null or nothing matches.
    /// </summary>
    public void ConsumeOtug(BattleMove_New move)
    {
        if(otugs == null)
        {
            Debug.LogError("trying to remove otug that doesnt exist");
            return;
        }
        int index = -1;
        for (int i = 0; i < otugs.Count; i++)
        {
            if(otugs[i].move == move)
            {
                index = i;
                break;
            }
        }

        if(index == -1)
        {
            Debug.LogError("trying to remove otug that doesnt exist");
            return;
        }
        otugs.RemoveAt(index);
    }

    /// <summary>
    /// Blocks removal when it would drop capacity below what the current contents need. The item is
    /// not returned to any inventory here, and the size is recalculated right after removal.
    /// </summary>
    public void UnWearItem(WearableItem itm)
    {
        if (wornItems == null)
        {
            Debug.LogWarning("something has gone wrong..");
            return;
        }

        if (!CanRemoveBackpack(itm))
        {
            string message = "Your pockets are too full to remove this!";
            UIManager.I().GetPanel<UI_ErrorTip>().Init(message, overrideTimeoutInSeconds: -1);
            return;
        }

        wornItems.Remove(itm);
        RefreshInventorySize();

        if (itm.IsClothing())
            GetPlayerCharacterTexture();

        if (itm.wearableProperties.wearableType == WearableType.hat) PlayerCreator.RefreshHairAndHats();

        PlayerCreator.RemoveWearableMeshes(itm);


    }

    /// <summary>
    /// True if the item adds no slots, or if the empty cells can absorb the lost ones; an item
    /// adding 4 slots with 3 empty cells gives false.
    /// </summary>
    public bool CanRemoveBackpack(WearableItem itm)
    {
        if (itm.wearableProperties.increasesInventorySize == 0) return true;
        if (PlayerInv().NumberOfEmptyCells() >= itm.wearableProperties.increasesInventorySize) return true;
        return false;
    }

    /// <summary>
    /// Compares total capacity before and after the swap. With size 20, an old item worth +6 and a
    /// new one worth +2, newSize is 16, which requires 4 empty cells.
    /// </summary>
    public bool CanSwapBackpack(WearableItem oldItem, WearableItem newItem)
    {
        int oldSize = GetInventorySize();
        int newSize = oldSize - oldItem.wearableProperties.increasesInventorySize + newItem.wearableProperties.increasesInventorySize;
        if (newSize >= oldSize) return true;

        int openCells = PlayerInv().NumberOfEmptyCells();
        int requiredSlots = oldSize - newSize;
        if (openCells >= requiredSlots) return true;

        return false;
    }

    public WearableItem GetWornItemInSlot(WearableType t)
    {
        if (wornItems == null) return null;
        for (int i = 0; i < wornItems.Count; i++)
        {
            if (wornItems[i].wearableProperties.wearableType == t)
            {
                return wornItems[i];
            }
        }
        return null;
    }

    public void RefreshInventorySize()
    {
        PlayerInv().SetSizeTo(GetInventorySize());
    }

    /// <summary>
    /// True when the container holds more cells than the base size plus worn bonuses allow.
    /// </summary>
    public bool OverCapacity()
    {
        return PlayerInv().GetSize() > GetInventorySize();
    }

    /// <summary>
    /// The base size from the character properties plus every worn item's bonus; null wornItems
    /// counts as no bonus.
    /// </summary>
    public int GetInventorySize()
    {
        int size = NumberLibrary.PlayerCharacterProperties.InventorySize();
        for (int i = 0; wornItems != null && i < wornItems.Count; i++)
        {
            size += wornItems[i].wearableProperties.increasesInventorySize;
        }
        return size;
    }

    /// <summary>
    /// The plop sound plays for every currency. Gummies subtract from money, tokens consume from
    /// the matching token cell if that container exists, and gember or candies consume one unit per
    /// loop from the player inventory. An unlisted currency changes nothing.
    /// </summary>
    public void DepleteMoney(int amount, PurchaseHook.Currency currency = PurchaseHook.Currency.gummies)
    {
        AudioManager.I().PlayPlop();
        switch (currency)
        {
            default:
                break;

            case PurchaseHook.Currency.gummies:
                money -= amount;
                break;

            case PurchaseHook.Currency.frunbunsToken:
            case PurchaseHook.Currency.mossproutsToken:
            case PurchaseHook.Currency.mimpinsToken:
            case PurchaseHook.Currency.peaksnubsToken:

                if(clubhouseTokenInventory != null)
                    clubhouseTokenInventory.GetCellContainingItem(ItemLibrary.Get().CurrencyToToken(currency)).ConsumeAmt(amount);
                break;

            case PurchaseHook.Currency.gember:
                for (int i=0; i < amount; i++)
                {
                    PlayerInv().GetCellContainingItem(ItemLibrary.Get().gember).ConsumeOne();
                }
                break;

            case PurchaseHook.Currency.candies:
                for (int i = 0; i < amount; i++)
                {
                    PlayerInv().GetCellContainingItem(ItemLibrary.Get().halloweenCandy).ConsumeOne();
                }
                break;
        }
    }

    /// <summary>
    /// Adds to money and logs the earned amount to the statistics.
    /// </summary>
    public void RecieveMoney(int amount)
    {
        money += amount;
        Stats.Statistics.I().LogAction(Stats.ActionType.moneyEarned, amount);
    }

    /// <summary>
    /// Search text shared across frames by the item-spawning panel.
    /// </summary>
    private string filter = "";
    /// <summary>
    /// Mode 0 draws the tool buttons and any other mode draws the item spawner list.
    /// </summary>
    public static void Static_DebugGUI(int mode)
    {
        if (instance == null) { GUILayout.Box("no instance of this class exists yet"); return; }
        if (mode == 0)
            instance.Instance_DebugGUI();
        else
            instance.Instance_DebugGUI2();

    }

    /// <summary>
    /// Lists every library item whose lowercased display name, or any lowercased tag, contains the
    /// filter text; an empty filter shows all of them. The rotateObject buttons change scroll,
    /// which shifts the drawing area by 20 pixels per step. The local bool named instance hides the
    /// static field inside the loop.
    /// </summary>
    public void Instance_DebugGUI2()
    {
        filterByTag = GUILayout.Toggle(filterByTag, "filter by tag");
        filter = GUILayout.TextField(filter, 50);

        

        if (InputController.I().Controller().GetButtonDown("rotateObject+"))
        {
            scroll++;
        }
        if (InputController.I().Controller().GetButtonDown("rotateObject-"))
        {
            scroll--;
        }

        GUILayout.BeginArea(new Rect(0, scroll * 20, 300, 30000),"");

        for (int i = 0; i < FullItemLibrary.Get().items.Length; i++)
        {
            bool instance = false;

            if (!filterByTag)
            {

                if (filter == "") instance = true;
                if (FullItemLibrary.Get().items[i].DisplayName().ToLower().Contains(filter)) instance = true;
            }
            else
            {
            
                if (filter == "") instance = true;
                for(int ii=0; ii < FullItemLibrary.Get().items[i].tags.Length; ii++)
                {
                    if (FullItemLibrary.Get().items[i].tags[ii].ToString().ToLower().Contains(filter)) instance = true;
                }
            }

            if(instance)
            if (GUILayout.Button(FullItemLibrary.Get().items[i].DisplayName()))
                PlayerInv().Add(FullItemLibrary.Get().items[i], 1, allowDuplicateRows: false);
        }

        GUILayout.EndArea();
    }

    public int scroll = 0;

    public InventoryCell sparklePoints;

    /// <summary>
    /// Each button runs one inventory or appearance action immediately when clicked.
    /// </summary>
    public void Instance_DebugGUI()
    {
        if (GUILayout.Button("fill can"))
        {
            FillCan(FullItemLibrary.Get().GetItem("WateringCan") as WateringCanItem);
        }

        if (GUILayout.Button("all clothing"))
        {
            AddAllClothing();
        }

        if (GUILayout.Button("empty inventory"))
        {
            EmptyInventory();
        }

        if (GUILayout.Button("curated clothing"))
        {
            CuratedClothing();
        }

        if (GUILayout.Button("farming equipment"))
        {
            FarmingEquipment();
        }

        if (GUILayout.Button("placeable items"))
        {
            PlaceableItem();
        }

        if (GUILayout.Button("ooblet accessories"))
        {
            OobletAccessories();
        }

        if (GUILayout.Button("playerSkinIndex++"))
        {
            playerSkinIndex++;
        }

        if (GUILayout.Button("playerSKinIndex--"))
        {
            playerSkinIndex--;
        }

        GUILayout.Label("playerSkinIndex: " + playerSkinIndex);
    }

    /// <summary>
    /// Uses an exact type match, so subclasses of PlaceableItem are skipped, as are items tagged
    /// legacy or with the description "done"; each match adds 2 units.
    /// </summary>
    private void PlaceableItem()
    {
        for (int i = 0; i < FullItemLibrary.Get().items.Length; i++)
        {
            if (FullItemLibrary.Get().items[i].GetType() == typeof(PlaceableItem))
            {
                if (FullItemLibrary.Get().items[i].IsTaggedAs(ItemTag.legacyItem) || FullItemLibrary.Get().items[i].description == "done")
                    continue;
                playerInventory.Add(FullItemLibrary.Get().items[i], 2, allowDuplicateRows: false);
            }
        }
    }

    /// <summary>
    /// Exact OobletAccessory type matches receive 10 units each.
    /// </summary>
    private void OobletAccessories()
    {
        for (int i = 0; i < FullItemLibrary.Get().items.Length; i++)
        {
            if (FullItemLibrary.Get().items[i].GetType() == typeof(OobletAccessory))
            {
  
                playerInventory.Add(FullItemLibrary.Get().items[i], 10, allowDuplicateRows: false);
            }
        }
    }

    private void FarmingEquipment()
    {
        playerInventory.Add(FullItemLibrary.Get().GetItem("fermentationMachine"), 10, allowDuplicateRows: false);
        playerInventory.Add(FullItemLibrary.Get().GetItem("sprinkler_1x3"), 10, allowDuplicateRows: false);
        playerInventory.Add(FullItemLibrary.Get().GetItem("sprinkler_3x3"), 10, allowDuplicateRows: false);
        playerInventory.Add(FullItemLibrary.Get().GetItem("sprinkler_5x5"), 10, allowDuplicateRows: false);
    }

    /// <summary>
    /// Copies the worn list first because UnWearItem removes entries from it during the loop.
    /// UnWearItem can refuse a backpack, which then stays worn, and afterwards the inventory is
    /// emptied and the wearable materials are added.
    /// </summary>
    private void CuratedClothing()
    {
        List<WearableItem> wornToRemove = new List<WearableItem>();
        int l = 0;
        for (l = 0; l < I().wornItems.Count; l++)
        {
            wornToRemove.Add(I().wornItems[l]);
        }

        for (l = 0; l < wornToRemove.Count; l++)
        {
            I().UnWearItem(wornToRemove[l]);
        }
        EmptyInventory();

        for (l = 0; l < ItemLibrary.Get().stuffForWearables.Length; l++)
        {
            I().playerInventory.Add(ItemLibrary.Get().stuffForWearables[l]);
        }
    }

    /// <summary>
    /// Depletes every non-empty cell but leaves the number of cells unchanged.
    /// </summary>
    public void EmptyInventory()
    {
        for (int i = 0; i < playerInventory.itms.Count; i++)
        {
            if (!playerInventory.itms[i].IsEmpty())
                playerInventory.itms[i].FullyDeplete();
        }
    }

    /// <summary>
    /// Exact WearableItem type only, one of each.
    /// </summary>
    public void AddAllClothing()
    {
        for (int i = 0; i < FullItemLibrary.Get().items.Length; i++)
        {
            if (FullItemLibrary.Get().items[i].GetType() == typeof(WearableItem))
                playerInventory.Add(FullItemLibrary.Get().items[i], 1, allowDuplicateRows: false);
        }
    }

    public bool SelectedHotbarItemIsPlaceable()
    {
        return SelectedHotbarItem() != null && SelectedHotbarItem().IsPlaceable();
    }

    /// <summary>
    /// Null when there is no container or the selected index is beyond its cells.
    /// </summary>
    public InventoryCell SelectedHotbarItem()
    {
        if (playerInventory == null || playerInventory.itms == null) return null;
        if (selectedItem >= playerInventory.itms.Count) return null;
        return playerInventory.itms[selectedItem];
    }

    /// <summary>
    /// Clamps rather than wraps: from slot 0, a step of -1 stays at 0, and steps past the last slot
    /// stop at HotbarSize minus 1.
    /// </summary>
    public void HotbarItemIncrement(int byAmt)
    {
        int hotbarCount = NumberLibrary.PlayerCharacterProperties.HotbarSize();
        int hotbarPos = selectedItem + byAmt;
        if (hotbarPos < 0) hotbarPos = 0;
        if (hotbarPos > hotbarCount - 1) hotbarPos = hotbarCount - 1;

        SelectHotbarItem(hotbarPos);
    }

    /// <summary>
    /// An out-of-range index is ignored. Otherwise the selection is stored, the UI refreshed, the
    /// cell bounced, tools notified, and the held-item pose updated.
    /// </summary>
    public void SelectHotbarItem(int i)
    {
        int num = NumberLibrary.PlayerCharacterProperties.HotbarSize();
        if (HelperMonkey.OutOfRange(i, num))
            return;

        selectedItem = i;
        Refresh();
        UI_HotBar.BounceCellIfInstanced(i);
        Interactable.ToolHasChanged();

        InventoryCell itemInCell = SelectedHotbarItem();
        RefreshHeldItem(itemInCell);
    }

    /// <summary>
    /// A pose index of -1 means nothing holdable is held. Without a player, or outside the normal
    /// game state, it returns before any visuals change.
    /// </summary>
    public void RefreshHeldItem(InventoryCell item)
    {
        HoldableItemProperties properties = null; int index = -1;

        if (item != null && item.IsHoldable())
        {
            properties = item.template.Holdable;
            index = properties.holdPoseIndex;
        }

        if (Player.instance == null) return;
        if (GameManager.I().currentState != GameManager.GameState.normal) return;

        if (properties == null)
            Player.instance.GetComponentInChildren<ToolJoint>().HideTool();
        else
            Player.instance.GetComponentInChildren<ToolJoint>().ShowTool();

        Player.instance.AnimatorHoldPose(index);
    }

    public HoldableItemProperties GetCurrentHoldableItemProperties()
    {
        InventoryCell item = SelectedHotbarItem();

        if (item != null && item.IsHoldable())
        {
            return item.template.Holdable;
        }
        
        return null;
    }

    /// <summary>
    /// Refreshes every open inventory panel and then recalculates capacity, so each caller that
    /// changes contents or worn items gets both updates.
    /// </summary>
    public void Refresh()
    {
        UI_Inventory.RefreshIfInstanced();
        UI_HotBar.RefreshIfInstanced();
        UI_NewContainer.RefreshIfInstanced();

        Interactable.ToolHasChanged();

        RefreshInventorySize();
    }

    /// <summary>
    /// Spawns the whole stack as pickups half a unit in front of the player, then empties the cell.
    /// </summary>
    public void DropItem(InventoryCell c)
    {
        CollectableItem temp = c.template;
        int temp2 = c.amt;


        PickupSpawner.I().ItemExplosion_New(temp, temp2, ((Player.instance.transform.position + (Player.instance.transform.forward * .5f))), 3, SceneTag.notApplicable, false, 1f, true);
        c.FullyDeplete();
    }

    public void DeleteItem(InventoryCell c)
    {
        c.FullyDeplete();
    }

    public int savedIndex { get; set; }
    public bool isSaved { get; set; }

    /// <summary>
    /// Delegates serialisation of this object to OobSave.InventoryManager_Save.
    /// </summary>
    public void Save()
    {
        new OobSave.InventoryManager_Save().Save(this);
    }
}
