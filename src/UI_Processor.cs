/*
 * Runs the panel for a single-slot processor piece of furniture, showing its input, its output, a
 * progress meter and one assigned ooblet. Refresh reads the furniture's state and redraws the
 * panel; it runs after clicks and through the static RefreshIfInstanced. Game ticking is forced on
 * while the panel is open and switched off again when it is destroyed. Clicks either open a picker
 * whose callback fills the processor or move item stacks back into the player's inventory.
 */
using TileStuff;
using UnityEngine;
using UnityEngine.UI;

public class UI_Processor : UI_Panel, IRecordInstance
{
    public static UI_Processor instance;

    TileObject_Furniture processor;
    public Image inputSprite, outputSprite;
    public TMPro.TMP_Text inputAmt, outputAmt;
    public UI_LinearMeter meter;

    public GameObject oobletBtnGrp;
    public TMPro.TMP_Text oobletName;
    public Transform oobletHook;

    public TMPro.TMP_Text input, output;

    public ContainedText warning, header;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// The tick override is switched on before the first Refresh and cleared in OnPanelIsDestroyed.
    /// </summary>
    public void Init(TileObject_Furniture pwi2)
    {
        GameManager.forceAllowTickDespiteModal = true;
        processor = pwi2;
        header.SetText(pwi2.item.DisplayName(false));
        Refresh();
    }
    /// <summary>
    /// Does nothing when no panel has recorded itself.
    /// </summary>
    public static void RefreshIfInstanced()
    {
        if (instance != null)
        {
            instance.Refresh();
        }
    }

    void Refresh()
    {
        //get state of processor
        processor.RefreshWorld();
        bool inputEmpty = processor.InputEmpty();
        bool outputEmpty = processor.OutputEmpty();
        // True when either slot holds something; it is passed as DrawOutput's known flag, so the
        // output preview appears as soon as an input exists.
        bool isProcessing = inputEmpty == false || outputEmpty == false;

        //draw proper items
        DrawOutput(isProcessing, !outputEmpty);
        DrawInput(!inputEmpty);

        //draw coop
        OobletStats[] assignedOoblets = processor.oobcoop_assignedOoblets;
        // Only the first assigned ooblet is read; SafeFetch at index 0 yields null when there is
        // none.
        OobletStats oobletStats = HelperMonkey.SafeFetch(0, assignedOoblets);
        bool isOobletNull = oobletStats == null;

        oobletBtnGrp.GetComponentInChildren<ToolTippableUI>().aButton = isOobletNull ? "choose ooblet" : "remove ooblet";
        oobletName.text = isOobletNull ? "" : oobletStats.nickName;

        //set warning textbox
        bool readyToProcess = inputEmpty == false && isOobletNull == false;
        warning.gameObject.SetActive(readyToProcess == false);

        string itemName = processor.item.DisplayName(false);
        // Fallback verb for recipe groups other than the two named cases.
        string verb = "doobydoo";
        switch (processor.item.recipeGroup)
        {
            case Items.RecipeGroup.crunchster:
                verb = "crunch";
                break;
            case Items.RecipeGroup.swooshler:
                verb = "swoosh";
                break;

            default:
                break;
        }

        if (readyToProcess == false)
        {
            if (isOobletNull)
            {
                warning.SetText("choose an ooblet to operate the [name]"
                    .Replace("[name]", itemName));
            }
            // When both are missing, this message is set second and is the one left showing.
            if (inputEmpty)
            {
                warning.SetText("choose an ingredient to [verb]"
                    .Replace("[verb]", verb));
            }
        }
    }

    /// <summary>
    /// The text is cleared first, and the sprite and amount box are hidden, when the input slot is
    /// empty.
    /// </summary>
    private void DrawInput(bool notNull)
    {
        inputSprite.gameObject.SetActive(notNull);
        inputAmt.transform.parent.gameObject.SetActive(notNull);

        input.text = "";

        if (notNull == false)
        {
            return;
        }

        input.text = (processor.processor_inputItems.itm.DisplayName(false));
        inputSprite.sprite = processor.processor_inputItems.itm.sprite;
        inputAmt.text = processor.processor_inputItems.amount.ToString();
    }

    /// <summary>
    /// known controls the sprite and notNull controls the amount. With only an input present, the
    /// sprite shows the predicted output greyed out and the amount stays hidden.
    /// </summary>
    void DrawOutput(bool known, bool notNull)
    {
        bool isEmpty = notNull == false;

        outputSprite.gameObject.SetActive(known);
        outputAmt.transform.parent.gameObject.SetActive(notNull);

        output.text = "";

        if (known == false)
        {
            return;
        }

        CollectableItem itm = OutputOf(processor);
        output.text = (itm.DisplayName(false));
        outputSprite.sprite = itm.sprite;

        GraphicsLibrary.GreyOut(outputSprite.gameObject, isEmpty, true, false);

        if (notNull)
        {
            outputAmt.text = processor.processor_outputItems.amount.ToString();
        }
    }

    /// <summary>
    /// Prefers the actual output item, then the output of the input item's processor recipe, and
    /// returns null when both slots are empty.
    /// </summary>
    public static CollectableItem OutputOf(TileObject_Furniture processor)
    {
        CollectableItem itm;
        if (processor.OutputEmpty() == false)
        {
            itm = processor.processor_outputItems.itm;
        }
        else if (processor.InputEmpty() == false)
        {
            itm = ItemLibrary.GetProcessorRecipeForItem(processor.processor_inputItems.itm).outItem.itm;
        }
        else
        {
            return null;
        }
        return itm;
    }

    public override void OnPanelIsDestroyed()
    {
        GameManager.forceAllowTickDespiteModal = false;
    }

    private void Update()
    {
        // Only the top modal panel, outside opening and closing, takes input and redraws.
        if (closing || opening || UIManager.I().highestModal != this)
        {
            return;
        }

        DrawOoblet();

        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
        if (IsProcessing())
        {
            // Progress is shown on a 0..1 scale while an input is loaded; otherwise the meter
            // snaps to 0.
            meter.SetValues(processor.processor_progress, 1);
        }
        else
        {
            meter.HardSet(0, 1);
        }
    }

    /// <summary>
    /// Unlike Refresh, this looks only at the input slot.
    /// </summary>
    bool IsProcessing()
    {
        return processor.InputEmpty() == false;
    }

    void DrawOoblet()
    {
        OobletStats game = HelperMonkey.SafeFetch(0, processor.oobcoop_assignedOoblets);
        if (game == null)
        {
            return;
        }
        // Draws the first assigned ooblet into the hook every frame.
        game.UIOoblet(0, renderAsGleamyIfApplicable: false).BeDrawn(oobletHook);
    }

    public void ClickInput()
    {
        if (processor.InputEmpty())
        {
            // With an empty input, it opens an inventory list filtered to ingredients this
            // processor accepts, and the list's action is hooked to SubmitThisIngredient once it
            // opens.
            bool canInteract = UI_FilteredInventoryList.LaunchIfFilterHasResults
                (ItemIsProcessableByThis, "Choose an ingredient to process:", "Add");
            if (canInteract == false)
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("You have no ingredients which can be used in this");
                return;
            }
            UI_FilteredInventoryList.instance.action += SubmitThisIngredient;

        }
        else
        {
            // With a loaded input, it returns the whole stack to the player and cancels processing
            // only if the stack fit.
            bool outcome = TryToTake(processor.processor_inputItems);
            if (outcome == false)
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("Your pockets are full!");
            }
            else
            {
                processor.CancelProcess();
            }
            Refresh();
        }
    }

    /// <summary>
    /// An item qualifies only if it has a processor recipe, that recipe is unlocked, and the recipe
    /// belongs to this machine's recipe group.
    /// </summary>
    private bool ItemIsProcessableByThis(CollectableItem itm)
    {
        if (processor != null && processor.item != null)
        {
            var rp = ItemLibrary.GetProcessorRecipeForItem(itm);
            if (rp == null)
            {
                return false;
            }
            if (rp.IsUnlocked() == false)
            {
                return false;
            }
            return HelperMonkey.ArrayContains(ItemLibrary.Get().GetRecipeGroup(processor.item.recipeGroup), rp);
        }
        return false;
    }

    public void ClickOutput()
    {
        if (processor.OutputEmpty() == false)
        {
            // The output stack moves to the player whole or not at all; the panel redraws before
            // any error is shown.
            bool outcome = TryToTake(processor.processor_outputItems);
            Refresh();

            if (outcome == false)
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("Your pockets are full!");
            }
        }
    }

    public void SubmitOoblet()
    {
        OobletStats[] val = processor.oobcoop_assignedOoblets;
        // With no ooblet assigned, it opens the ooblet list; otherwise the ooblet in slot 0 is
        // taken out.
        bool isEmpty = val == null || val.Length == 0;
        if (isEmpty)
        {
            UIManager.I().GetPanel<UI_GenericOobletList>().Init("select ooblet", SubmitThisOoblet);
        } else
        {
            UI_OobCoopUI.TakeOobletOutOfCoopOrProcessor(val, 0, ItemTag.processor, processor);
        }
        Refresh();
    }

    public static bool BusyOoblet(OobletStats oob)
    {
        // Any status other than atHome or none counts as busy and shows an error with a sound.
        bool busy = true;
        switch (oob.status)
        {
            case OobletStats.Status.atHome:
                busy = false;
                break;
            case OobletStats.Status.none:
                busy = false;
                break;
        }
        // Callers treat true as a refusal; the error and sound are produced here.
        if (busy)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("this ooblet is already doing something");
            AudioManager.I().PlaySequence(AudioLibrary.Get().cannotRemoveItemSound);
        }
        return busy;
    }


    private void SubmitThisOoblet(OobletStats oob)
    {
        if (BusyOoblet(oob))
        {
            return;
        }
        // Marks the ooblet as working and replaces the assigned array with just this one, then
        // closes the list.
        oob.status = OobletStats.Status.workingAtProcessor;
        oob.RefreshBehaviour();
        processor.oobcoop_assignedOoblets = new OobletStats[] { oob };
        Refresh();
        UI_GenericOobletList.instance.BeginClose();
    }

    bool TryToTake(ItemLibrary.ItemAndAmount items)
    {
        // The stack moves only if it exists, has an item and at least 1 unit, and the whole amount
        // fits in the player inventory. The passed object's item and amount are then cleared.
        if (items != null && items.amount >= 1
            && items.itm != null
            && InventoryManager.PlayerInv().CanAcceptItem(items.itm, items.amount))
        {
            InventoryManager.PlayerInv().Add(items.itm, items.amount);
            items.itm = null;
            items.amount = 0;
            return true;
        }

        return false;
    }

    public void SubmitThisIngredient(InventoryCell cell, int amount)
    {
        // If the output holds something other than the new ingredient's recipe output, the old
        // output is spawned as pickups half a unit above the machine and the slot is reset, so two
        // products never share it.
        if (processor.OutputEmpty() == false)
        {
            CollectableItem recipesOutput = ItemLibrary.GetProcessorRecipeForItem(cell.template).outItem.itm;
            if (processor.processor_outputItems.itm != recipesOutput)
            {
                Vector3 shooOffPos = processor.interactor.transform.position;
                PickupSpawner.I().ItemExplosion_New(processor.processor_outputItems.itm, processor.processor_outputItems.amount, shooOffPos + (Vector3.up / 2), 0.55f, processor.scene, false, 1f, true);
                processor.processor_outputItems = new ItemLibrary.ItemAndAmount(null, 0);
            }
        }

        if (processor.InputEmpty())
        {
            processor.processor_inputItems = new ItemLibrary.ItemAndAmount(cell.template, amount);
        }
        else
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("<color=red>error??</color>");
        }

        // The chosen amount is removed from the source cell after the input is filled.
        cell.ConsumeAmt(amount);
        Refresh();
    }
}
