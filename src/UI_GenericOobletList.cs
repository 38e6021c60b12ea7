/*
 * A modal picker that lists the player's ooblets through a UI_GenericOobletListModule and returns
 * a choice or a cancel to the caller. Init fills the list, stores the choose action on the module
 * and keeps the cancel action here. Update invokes cancel with null and closes the panel when
 * cancel is pressed while this is the top modal and not animating.
 */
using UnityEngine;

using System;
using TMPro;

public class UI_GenericOobletList : UI_Panel, IRecordInstance
{

    public static UI_GenericOobletList instance;
    public UI_GenericOobletListModule oobletList;
    public Action<OobletStats> cancel;
    public GameObject noFollowbabies;
    public GameObject cancelButton;
    public GameObject instructions;
    

    public void RecordInstance()
    {
        UI_GenericOobletList.instance = this;
    }

    public void Init
        (string tooltip, 
        Action<OobletStats> chooseAction, 
        Action<OobletStats> cancelAction = null, 
        bool hideHomebuddies = false)
    {
        // Only the first of the four tooltip slots is filled; the module reads slots 0–1 for
        // follow babies and 2–3 for home buddies.
        oobletList.Init(new string[] {
            tooltip,
            "",
            "",
            ""
        }, true);
        oobletList.SetSubmitAction(chooseAction);
        cancel = cancelAction;

        // The notice shows only when the player has no follow babies.
        noFollowbabies.SetActive(!OobletManager.I().PlayerHasFollowBabies(false));

        if (hideHomebuddies)
        {
            oobletList.HideHomeBuddies();
            // The home buddy section is hidden, so the follow baby list moves to the anchor
            // origin.
            oobletList.followBabyList2.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
    }

    public void ModalLayerMoveForward(int v = 100)
    {
        // Sets each direct child's local z to -v and keeps x and y; the default gives z = -100.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = 
                new Vector3(
                    transform.GetChild(i).localPosition.x,
                    transform.GetChild(i).localPosition.y,
                    -v);
        }
    }

    public void EnableCancelButton()
    {
        cancelButton.SetActive(true);
    }

    private void Update()
    {

        if (opening || closing) { return; }
        
        // Only the topmost modal reacts, so stacked modals do not all cancel on one press.
        if (UIManager.I().highestModal != this) { return; }


        if (InputController.I().CancelBtn())
        {
            // A null argument tells the callback that no ooblet was chosen.
            cancel?.Invoke(null);

            BeginClose();

        }
    }

    internal void ShowHeader(string v)
    {
        instructions.SetActive(true);
        instructions.GetComponent<TMP_Text>().text = v;
    }
}
