/*
 * Two stacked ooblet lists, current follow babies and home buddies, each under a header and filled
 * from OobletManager. Init sets grey-out and tooltips, then refreshes. RefreshLists reloads both
 * lists, stacks the active sections vertically so each sits below the previous one plus padding,
 * and resizes the container. Hover, submit and alt-submit actions go to both lists alike.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_GenericOobletListModule : MonoBehaviour
{

    public static UI_GenericOobletListModule instance;

    public OobletListRenderer followBabyList2;
    public OobletListRenderer homebuddyList2;


    public RectTransform followBabiesHeader;
    public RectTransform homebuddiesHeader;
    public RectTransform followBabiesOnlyHeader;
    public float paddingBetweenSections = 100f;

    /// <summary>
    /// tooltips needs at least four entries: 0 and 1 go to the follow baby list, 2 and 3 to the
    /// home buddy list.
    /// </summary>
    public void Init(string[] tooltips, bool greyOutBusy = true)
    {
        followBabyList2.greyOutBusyOoblets = greyOutBusy;
        homebuddyList2.greyOutBusyOoblets = greyOutBusy;

        followBabyList2.Init(
            OobletManager.I().GetCurrentFollowBabies_Stats(),
            tooltips[0], tooltips[1]);
        homebuddyList2.Init(
            OobletManager.I().GetHomeBuddies_Stats(),
            tooltips[2], tooltips[3]);

        // Hidden by default; HideHomeBuddies shows it in place of the normal follow baby header.
        if (followBabiesOnlyHeader != null) followBabiesOnlyHeader.gameObject.SetActive(false);

        RefreshLists();

    }

    internal void SetHoverAction(Action<OobletStats> _hoverAction)
    {
        followBabyList2.SetHoverAction(_hoverAction);
        homebuddyList2.SetHoverAction(_hoverAction);
    }

    internal void SetSubmitAction(Action<OobletStats> _submitAction)
    {
        followBabyList2.SetSubmitAction(_submitAction);
        homebuddyList2.SetSubmitAction(_submitAction);
    }


    internal void SetAltSubmitAction(Action<OobletStats> _altSubmitAction)
    {
        followBabyList2.SetAltSubmitAction(_altSubmitAction);
        homebuddyList2.SetAltSubmitAction(_altSubmitAction);

    }

    /// <summary>
    /// Hidden sections drop out of the stacking only on the next RefreshLists, which skips inactive
    /// transforms.
    /// </summary>
    internal void HideHomeBuddies()
    {
        if (followBabiesOnlyHeader != null) {
            followBabiesOnlyHeader.gameObject.SetActive(true);
            followBabiesHeader.gameObject.SetActive(false);
        }
        homebuddiesHeader.gameObject.SetActive(false);
        homebuddyList2.gameObject.SetActive(false);

    }

    public void MakeInteractable(bool toggle)
    {
        foreach (var item in GetComponentsInChildren<CanvasGroup>())
        {
            item.interactable = toggle;
        }
    }


    public void RefreshLists()
    {
        followBabyList2.Refresh(OobletManager.I().GetCurrentFollowBabies_Stats());
        homebuddyList2.Refresh(OobletManager.I().GetHomeBuddies_Stats());

        // Order matters: each transform is placed under the one before it in this array.
        HookToBase_Arr(new Transform[] {
            followBabiesHeader.transform,
            followBabyList2.transform,
            homebuddiesHeader.transform,
            homebuddyList2.transform },
        discountInactive: true);

        
        // Runs after repositioning so that the fitter measures the final layout.
        GetComponentInChildren<MyContentSizeFitter>().Resize();
    }

    private void HookToBase_Arr(Transform[] arr, bool discountInactive = false)
    {
        HookToBase_Arr_S(arr, paddingBetweenSections, discountInactive);
    }

    /// <summary>
    /// Null entries are removed first. Inactive filtering checks activeSelf, so an item under an
    /// inactive parent still counts. The first remaining item keeps its position and anchors the
    /// chain.
    /// </summary>
    public static void HookToBase_Arr_S(Transform[] arr, float padding, bool discountInactive = false)
    {
        var list = HelperMonkey.ArrayToList(arr);

        list = HelperMonkey.ClearNulls(list);

        if (discountInactive)
        {
            var activeOnlyList = new List<Transform>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].gameObject.activeSelf)
                {
                    activeOnlyList.Add(list[i]);
                }
            }
            list = activeOnlyList;
        }


        for (int i = 0; i < list.Count; i++)
        {
            // The first item is the anchor; every later item is placed relative to the one before
            // it.
            if (i == 0) { continue; }
            HookToBase(list[i].GetComponent<RectTransform>(), list[i - 1].GetComponent<RectTransform>(), padding);
        }
    }

    public void SelectFirstOoblet()
    {
        followBabyList2.SelectFirstOoblet();
    }

    /// <summary>
    /// Places a directly below b. a takes b's x, and its y is b's y minus b's height minus padding.
    /// For example, b at y -20 with height 200 and padding 100 puts a at y -320.
    /// </summary>
    private static void HookToBase(RectTransform a, RectTransform b, float padding)
    {
        var pos = b.anchoredPosition;
        pos.y -= b.sizeDelta.y;
        pos.y -= padding;
        a.anchoredPosition = pos;
    }


}
