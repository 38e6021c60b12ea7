/*
 * Runs the daily quest-board orders: NewDay drops expired unaccepted orders from WorldManager's
 * shared list, tops up each unlocked tier to four orders, then sorts the list by tier. Each new
 * order picks a random item from its tier's pool, avoiding items already on the board, prices it,
 * builds a QuestStatus with a money reward, sets an expiry and adds itself to the board. The
 * player then accepts, declines, cancels or completes an order, which passes its QuestStatus
 * through QuestManager and removes the order from the board.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


[Serializable]
public class QuestBoardQuest : SaveableClass
{

    public CollectableItem[] wanted_itm;
    public int[] wanted_amt;

    public bool accepted;
    public int payment;

    public QuestStatus generatedQuest;

    public string orderFrom;

    public int orderTier;

    public OobletsTime expireTime;

    public static void NewDay()
    {
        QuestLibrary ql = QuestLibrary.Get();


        // The list is created here, before RemoveUnacceptedQuests and the tier counts read it.
        if (WorldManager.I().questBoardQuests == null)
        {
            WorldManager.I().questBoardQuests = new List<QuestBoardQuest>();
        }

        RemoveUnacceptedQuests();

        //generate new quests now

        int maxToGenerate = 4;
        int tiers = WorldManager.I().questBoardTier;
        // Tiers run from 0 through questBoardTier inclusive; e.g. with questBoardTier 1 and three
        // surviving tier-0 orders, one tier-0 order and four tier-1 orders are generated.
        for (int t = 0; t < tiers + 1; t++)
        {
            int numAtThisTier = NumberAtThisTier(t);
            // The clamp keeps the requested count from going negative when more than four orders
            // of a tier are still on the board.
            if (numAtThisTier >= maxToGenerate)
            {
                numAtThisTier = maxToGenerate;
            }
            GenerateNewOrders(maxToGenerate - numAtThisTier, t, ql);
        }

        SortOrdersByTier();

    }

    static void RemoveUnacceptedQuests()
    {
        // The list is rebuilt rather than edited in place; orders without an expiry time are
        // dropped, accepted orders are kept whatever their expiry, and unaccepted ones stay only
        // until their time has passed.
        List<QuestBoardQuest> newQList = new List<QuestBoardQuest>();

        for (int i = 0; i < WorldManager.I().questBoardQuests.Count; i++)
        {
            QuestBoardQuest qbq = WorldManager.I().questBoardQuests[i];
            if (qbq.expireTime != null)
            {
                if (qbq.accepted)
                {
                    newQList.Add(qbq);
                }
                else
                {
                    if (!qbq.expireTime.HasPassed())
                    {
                        newQList.Add(qbq);
                    }
                }
            }
        }

        WorldManager.I().questBoardQuests = newQList;
    }

    static void SortOrdersByTier()
    {
        // List.Sort is not stable, so orders of the same tier may change their relative order.
        WorldManager.I().questBoardQuests.Sort((x, y) => { return x.orderTier.CompareTo(y.orderTier); });
    }

    static int NumberAtThisTier(int tier)
    {
        int n = 0;
        for (int i = 0; i < WorldManager.I().questBoardQuests.Count; i++)
        {
            if (WorldManager.I().questBoardQuests[i].orderTier == tier)
            {
                n++;
            }
        }
        return n;
    }

    public static void GenerateNewOrders(int number, int tier, QuestLibrary ql)
    {
        for (int i = 0; i < number; i++)
        {
            // Init_Random adds the new order to the board itself, so IsAppropriate sees each order
            // when the next one picks its item.
            new QuestBoardQuest().Init_Random(tier);
        }
    }

    public bool CanBeFulfilled()
    {
        for (int i = 0; i < wanted_itm.Length; i++)
        {
            if (!InventoryManager.PlayerInv().HasItem(wanted_itm[i], wanted_amt[i]))
            {
                return false;
            }
        }
        return true;
    }

    public bool CanBeAccepted()
    {
        // Accepted orders are capped at one more than the board tier, e.g. tier 2 allows three at
        // once.
        int maxNumberOfQuests = 1;
        maxNumberOfQuests += WorldManager.I().questBoardTier;


        int numberOfCurrentQuests = 0;
        foreach(QuestBoardQuest qbq in WorldManager.I().questBoardQuests)
        {
            if (qbq.accepted) { numberOfCurrentQuests++; }
        }

        return (numberOfCurrentQuests < maxNumberOfQuests);
    }

    public int RandomAmount(int tier)
    {
        int[] possibilities = null;

        switch (tier)
        {
            case 0:
                possibilities = new int[3] { 10, 15, 20 };
                break;

            case 1:
                possibilities = new int[4] { 10, 15, 20, 30 };
                break;

            default:
                possibilities = new int[5] { 10, 15, 20, 30, 40 };
                break;
        }

        // Random.Range with int arguments excludes the upper bound, so each listed amount is
        // equally likely.
        return possibilities[UnityEngine.Random.Range(0, possibilities.Length)];
    }

    public void Init_Random(int tier)
    {
        int num = 1;

        CollectableItem[] itms = new CollectableItem[num];
        int[] amts = new int[num];
        // The tier indexes one of four item pools, with tier 0 taking the first.
        ItemLibrary.RandomizationHelper[] lib = new ItemLibrary.RandomizationHelper[4] { QuestLibrary.Get().plennysItems_tier1 , QuestLibrary.Get().plennysItems_tier2 , QuestLibrary.Get().plennysItems_tier3 , QuestLibrary.Get().plennysItems_tier4 };
        for (int i = 0; i < num; i++)
        {
            itms[i] = (lib[tier].GetRandom() as CollectableItem);

            // Redraws up to 1000 times until IsAppropriate passes; if no draw passes, the last one
            // is used anyway.
            for (int t = 0; t < 1000; t++)
            {
                if (IsAppropriate(itms[i]))
                {
                    break;
                }
                itms[i] = (lib[tier].GetRandom() as CollectableItem);
            }

            amts[i] = RandomAmount(tier);
        }
        Init_Preset(itms, amts, tier);
    }

    bool IsAppropriate(CollectableItem itm)
    {
        // An item is rejected if any order on the board, accepted or not, already wants it, and a
        // craftable item also needs an existing, unlocked recipe.
        for (int i = 0; i < WorldManager.I().questBoardQuests.Count; i++)
        {
            for (int j = 0; j < WorldManager.I().questBoardQuests[i].wanted_itm.Length; j++)
            {
                if (WorldManager.I().questBoardQuests[i].wanted_itm[j] == itm)
                {
                    return false;
                }
            }
        }
        if (itm.canBeCrafted)
        {
            CraftingRecipe rec = itm.GetRecipe();
            if (rec == null) { return false; }
            return rec.IsUnlocked();
        }
        return true;
    }

    public void Init_Preset(CollectableItem[] itms, int[] amts, int tier)
    {
        // orderTier must be set before the payment is priced, and payment before CreateQuest
        // copies it into the money reward.
        this.wanted_amt = amts;
        this.wanted_itm = itms;
        this.orderTier = tier;
        this.payment = Mathf.RoundToInt(GetOrderCostOfAll());
        CreateQuest();

        //set lifeTime
        expireTime = OobletsTime.Now();
        // RemoveUnacceptedQuests removes unaccepted orders once this time has passed.
        expireTime.OffsetBy(2880);



        string[] options = new string[10] { "Tamlin's Treabie Co", "Port Forward Catering", "Gleamy Goulashes", "Tud 'n Friends", "Nice, Nicer, Nicest", "Quit Quibbin Me", "Lumpstump's lumps", "Buns 'n Butter", "Plort's pleats", "Dobby's Caroot Farm" };
        orderFrom = options[UnityEngine.Random.Range(0, 10)];

        WorldManager.I().AddNewQuestBoardQuest(this);
    }

    public float GetOrderCostOfAll()
    {
        float cost = 0f;
        for (int k = 0; k < wanted_itm.Length; k++)
        {
            // Each line costs the item's tier price times its amount; e.g. 15 of an item priced 4
            // adds 60, and Init_Preset rounds the total to whole money.
            cost += (wanted_itm[k].GotsaplopPrice(orderTier) * wanted_amt[k]);
        }

        return cost;
    }

    public void CreateQuest()
    {
        generatedQuest = QuestManager.I().QuestBoardAutoGenerate(QuestLibrary.Get().questBoardQuestHelper, wanted_itm, wanted_amt);
        generatedQuest.runtime_reward = new Reward[1] { new Reward() };
        generatedQuest.runtime_reward[0].rewardType = Reward.RewardType.money;
        generatedQuest.runtime_reward[0].quantity = payment;
    }

    public void Cancel()
    {
        // The order leaves the board before its quest is ended through QuestManager with false.
        Decline();
        QuestManager.I().EndQuest(generatedQuest, false);
    }

    public void Decline()
    {
        WorldManager.I().questBoardQuests.Remove(this);
    }

    public void Accept()
    {
        accepted = true;
        // Only accepting hands the generated quest to QuestManager; until then the quest exists
        // only on the board.
        QuestManager.I().AddQuest(generatedQuest);
    }

    public void Complete()
    {
        Stats.Statistics.I().LogAction(Stats.ActionType.plennysOrderComplete);
        WorldManager.I().questBoardQuests.Remove(this);
        QuestManager.I().CompleteQuest(generatedQuest);
    }


    #region saving
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    public void Save()
    {
        new OobSave.QuestBoardQuest_Save().Save(this);
    }
    #endregion
}
