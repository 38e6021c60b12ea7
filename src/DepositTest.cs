/*
 * Keeps the items deposited toward a quest's fetch requirement and shows them in the world as a
 * stack of meshes. Init, for a town project, and Init_JustQuest, for a plain quest, both go
 * through Init_Generic. Init_Generic loads the requirement group, gets the matching deposit
 * container and sizes it to one slot per requirement before drawing the stack.
 * PullAllFromPlayerInventory fills slot i for requirement i, so the slot order must match the
 * requirement order. The destroying flag is set when the poof-out starts and turns away all
 * further interaction.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using static ItemLibrary;
using UnityEngine;

public class DepositTest : MonoBehaviour ,IInteractable,IStandHelper
{
    public string depositName;
    public string depositMessage;

    /// <summary>
    /// One entry per required item; its length sets the number of deposit slots.
    /// </summary>
    public ItemAndAmountGroup depositRequirements;

    /// <summary>
    /// Slot i holds what has been deposited toward depositRequirements.items[i].
    /// </summary>
    public InventoryContainer depositedItems;

    [System.NonSerialized]
    public TownProjectState tp;

    /// <summary>
    /// When set, RefreshStack clears the old stack and draws nothing.
    /// </summary>
    [System.NonSerialized] public bool renderAsEmpty;

    public bool isNotTownProjectDeposit;
    [System.NonSerialized]
    public QuestStatus associatedQuest;

    public void Init(TownProjectState project)
    {
        var quest = TownProjects.TownProject.Get(project.id).questTemplate;

        // tp must be set before Init_Generic so that GetDespositedItems takes the project's own
        // deposit instead of looking one up by quest.
        tp =project ;

        Init_Generic(quest);
        // The project's header and message overwrite whatever Init_Generic left.
        depositName = project.Data().depositHeader;
        depositMessage = project.Data().depositMessage;
    }

    public void Init_Generic(QuestStatus quest)
    {
        associatedQuest = quest;

         depositRequirements = quest.GetSubQuestOfType(SubQuest.SubQuestType.fetchNew).itemGroup;
        GetDespositedItems(quest);
        
        // With no container there is nothing to size or draw, so RefreshStack is skipped.
        if(depositedItems == null) { Debug.LogError("deposit missing"); return; }

        if(depositedItems.itms == null || depositedItems.itms.Count == 0)//basically missing data
        {
            depositedItems.SetSizeTo(depositRequirements.items.Length);
        }

        if(depositedItems.itms.Count != depositRequirements.items.Length)//not matching requirement length (item group altered)
        {
            // Example: a requirement of three items with a saved deposit of two slots is resized
            // to three, so later loops can index both lists with the same i.
            depositedItems.SetSizeTo(depositRequirements.items.Length);
        }

        RefreshStack();
  
    }

    public void Init_JustQuest(QuestStatus quest , string header = "test")
    {
        // tp is left as it is, so unless a project was set earlier the deposit comes from
        // InventoryManager by the quest's deposit ID.
        Init_Generic(quest);
        depositName = header;
        depositMessage = quest.DescriptionOfFirstSubQuest();
    }

    public void GetDespositedItems (QuestStatus quest)
    {
        if(tp!=null)
        {
            depositedItems = tp.Deposit();
            return;
        }

        depositedItems = InventoryManager.I().GetDeposit(quest.questData.GetDepositID());

    }

    public void PoofDestroy()
    {
        StartCoroutine(PoofDestroy_R());
    }

    public void PoofInit()
    {
        StartCoroutine(PoofInit_R());
    }

    IEnumerator PoofInit_R()
    {

        // After a one-second delay the object collapses to zero scale and springs back to its
        // original scale over half a second, with the ground puff at the start and the poof once
        // the tween ends.
        yield return new WaitForSeconds(1f);
        var start = transform.localScale;
        transform.localScale = Vector3.zero;

        var tween = transform.ZKlocalScaleTo(start,0.5f).setEaseType(EaseType.BackOut);;
        tween.start();

        Instantiate(GraphicsLibrary.Get().groundPuff,transform.position + (Vector3.up * 0.5f),Quaternion.identity);
        while(tween.isRunning())
        {
            yield return null;
        }

        Instantiate(GraphicsLibrary.Get().getPoof,transform.position ,Quaternion.identity);
        
    }

    IEnumerator PoofDestroy_R()
    {

        // Set before the delay so DetermineAction and CanBeInteractedWith refuse input for the
        // whole exit.
        destroying = true;

        yield return new WaitForSeconds(1f);

        // This mirrors PoofInit_R: the object shrinks with the poof first, the ground puff comes
        // when the tween finishes, then the object is destroyed.
        var tween = transform.ZKlocalScaleTo(Vector3.zero,0.5f).setEaseType(EaseType.CircIn);;
        tween.start();

        Instantiate(GraphicsLibrary.Get().getPoof,transform.position ,Quaternion.identity);
        while(tween.isRunning())
        {
            yield return null;
        }
    
        Instantiate(GraphicsLibrary.Get().groundPuff,transform.position + (Vector3.up * 0.5f),Quaternion.identity);
        Destroy(this.gameObject);
    }

    public NumberLibrary.MinMax GetStandDistance() {
        // Minimum and maximum stand distance are both 2.
        return new NumberLibrary.MinMax(2,2);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement() {
        return PlayerInteraction.StandRequirement.none;
    }

    /// <summary>
    /// Meshes spawned by the last RefreshStack, kept so the next call can destroy them.
    /// </summary>
    List<GameObject> stack;

    public Transform stackRoot;


    public void RefreshStack()
    {
        // Each call tears down the previous stack before building a new one from depositedItems.
        if(stack == null) { stack = new List<GameObject>(); }
        else
        {
            for (int i = 0; i < stack.Count; i++)
            {
                GameObject.Destroy(stack[i]);
            }
            stack = new List<GameObject>();
        }

        if(renderAsEmpty) { return ;}

        int step = 0;

        for (int i = 0; i < depositedItems.itms.Count; i++)
        {
            var temp = depositedItems.itms[i].template;
            var num = depositedItems.itms[i].amt;

            // At most six copies per slot are drawn, whatever the deposited amount.
            if(num > 6) { num = 6; }

            for (int ii = 0; ii < num; ii++)
            {
                // Each copy takes the next child of stackRoot as its spot; once the children run
                // out, the remaining copies are skipped.
                if(HelperMonkey.OutOfRange(step,stackRoot.childCount)) { continue;}
                var inst = HelperMonkey.MakeMesh(temp.mesh);
                stack.Add(inst);
                var size = inst.GetComponent<MeshRenderer>().bounds.size;
                var xRatio = 1 / size.x;
                var zRatio = 1 / size.z;

                // The smaller ratio shrinks the wider of the x and z extents to one unit, then 1.5
                // is applied; e.g. bounds of 2 by 0.5 give ratios 0.5 and 2, so the final local
                // scale is 0.75.
                float scale = xRatio > zRatio ? zRatio : xRatio;
                inst.transform.localScale = Vector3.one * scale * 1.5f;

     
                // worldPositionStays false keeps the local values just set instead of adjusting
                // them for the parent's transform.
                inst.transform.SetParent(stackRoot.GetChild(step),false);
                // Random yaw in quarter turns: 0, 90, 180 or 270 degrees.
                inst.transform.localEulerAngles = new Vector3(0, Random.Range(0,4) * 90, 0);

                step++;
            }

        }

  
    }


    bool destroying;
    public void DetermineAction(PlayerInteraction i)
    {
        if(destroying) { return; }
        // Only the primary press queues OpenDeposit to run when the action completes.
        if(i.btnPress == 0)
        {
            i.completeAction += OpenDeposit;
        }
 
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public bool CanBeInteractedWith()
    {
        if(destroying) { return false; }

        // Plain quest deposits are always usable; town project deposits defer to the project's
        // event state.
        if(isNotTownProjectDeposit) { return true; }

        return tp.EV().CanInteractWithWorldUnlock();
    }

    void OpenDeposit(PlayerInteraction i)
    {
        if(isNotTownProjectDeposit)
        {
            UIManager.I().GetPanel<UI_DepositTest>().Init(this);
            return;
        }

        tp.EV().OpenedIngredientUI(this);
    }

    public bool RequiresGummies()
    {
        // True when the requirement group includes the library item named GummiesItem.
        return depositRequirements.IncludesThis(FullItemLibrary.Get().GetItem("GummiesItem"));
    }

    public bool RequirementsHaveBeenDeposited()
    {
        // Each requirement must be met in amount; an empty requirement list counts as met.
        for (int i = 0; i < depositRequirements.items.Length; i++)
        {
            if(!depositedItems.HasItem(depositRequirements.items[i].itm,depositRequirements.items[i].amount))
            {
                return false;
            }
        }
        return true;

    }

    public void PullAllFromPlayerInventory()
    {
    
        for (int i = 0; i < depositRequirements.items.Length; i++)
        {
            var grp = depositRequirements.items[i];
            // This holds the amount already in the deposit; remaining is what is still missing.
            var amtStillNeeded = depositedItems.NumberOfThisItem(grp.itm);
            var remaining = grp.amount - amtStillNeeded;
            
            if(remaining < 0) { Debug.LogError("uh oh - somehow more items than were needed were deposited"); }

            var amtavailableInPlayerInv = InventoryManager.PlayerInv().NumberOfThisItem(grp.itm);

            bool isGummies = false;

            // Gummies are paid from money, not from an inventory cell.
            if(grp.itm.name == "GummiesItem") 
            { 
                isGummies = true;
                amtavailableInPlayerInv = InventoryManager.I().money;
            }

            // Example: 5 required, 2 deposited and 10 held gives a remaining of 3, so three units
            // move; with only 1 held, one unit moves. A negative remaining makes the loop run zero
            // times.
            if(amtavailableInPlayerInv > remaining) { amtavailableInPlayerInv = remaining; }


            for (int ii = 0; ii < amtavailableInPlayerInv; ii++)

            {

                if(!isGummies)
                {
                    InventoryManager.PlayerInv().GetCellContainingItem(grp.itm).amt--;

                    
                }
                else
                {
                    InventoryManager.I().money --;
                    if(NewInventoryRenderer.gummyCell!=null)
                    {
                        // gummyCell, when present, is kept in step with the money count.
                        NewInventoryRenderer.gummyCell.amt--;
                    }
                }

                // This relies on slot i lining up with requirement i, as sized in Init_Generic;
                // setting template also fills a slot that was empty.
                depositedItems.itms[i].amt++;
                depositedItems.itms[i].template = grp.itm;
                
                
            }

        }

    }


}
