/*
 * An interactable that opens the current scene's merchant shop, unless a GameManager flag disables
 * merchants. If the merchant NPC has no controller, an info dialog says they are away. Otherwise a
 * coroutine enters cutscene state and sends the NPC to the "merchantHook" stand point. After a
 * short wait, the NPC either says there is nothing to buy, or the seller panel opens and the
 * routine waits for it to close before returning to normal state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using System;

public class MerchantInteractor : MonoBehaviour, IInteractable
{
    public NPCName merchant = NPCName.meed;

    public bool CanBeInteractedWith()
    {
        return !GameManager.I().specialFeature_disableMerchants;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if(i.btnPress == 0)
        i.completeAction += OpenMerchantPanel;
    }

    public void OpenMerchantPanel(PlayerInteraction i)
    {
        if(NPCController.Get(merchant) == null)
        {
            string visName = StaticNPCData.Get(merchant).visualName;

            // The placeholder word "npc" in the message is replaced by the merchant's visual name.
            UIManager.I().GetPanel<UI_InfoDialog>().ShowText("I'm not around right now, come back later - npc".Replace("npc", visName), true, boxWidth: 700);

            return;

        }

        StartCoroutine(OpenMerchantPanel());

     

    }

    public string[] FetchHeaders() { return new string[0]; }


    public IEnumerator OpenMerchantPanel()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

       

        HelperMonkey.I().FindTransform("merchantHook");

        var merchantNPC = NPCController.Get(merchant);

        Standpoint(merchant, "merchantHook");

        // A quarter-second wait in real game time comes before the stock check and the panel.
        yield return new WaitForSeconds(0.25f);

        // When the scene merchant lists no items, the NPC speaks a line instead of opening the
        // panel.
        if (SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).merchant.GetItems().Count < 1)
        {
            DialogueHandler.I().JustSpeak_String(merchant, "You don't have anything I want to buy..", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
            yield break;
        }

        UIManager.I().GetPanel<UI_Seller>().Init(SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).merchant);

        // A non-null UI_Seller.instance is taken to mean the panel is still open, so this polls
        // once per frame.
        while(UI_Seller.instance != null)
        {
            yield return null;
        }

     

        GameManager.I().GoToNormalState();
    }

    public void Standpoint(NPCName npc, string hk)
    {
        var sp = SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).GetStandPoint(hk);
        // The NPC's stand point comes from the current scene's stand point named by hk.
        NPCStatus.Get(npc).standPoint = sp;
    }
}
