/*
 * Shows one requirement of a quest on the HUD, sliding it in while it is the quest's first
 * incomplete subquest and out otherwise. Init must run before the first Update, because Update
 * reads the quest each frame to choose the direction and refresh the progress numbers. The static
 * aRequirementIsShown flag is shared by every instance, and once set it makes each later show or
 * hide wait a second first.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class QuestHUD_Requirement : MonoBehaviour
{
    public TMP_Text[] desc;
    public TMP_Text[] num;

    int reqIndex;

    QuestStatus quest;

    public static bool aRequirementIsShown;
    bool isShown;

    public float time1, time2, offset;
    public EaseType ease1, ease2;

    public void Init(QuestStatus q, int index)
    {
        reqIndex = index;
        quest = q;

        for (int i = 0; i < desc.Length; i++)
        {
            string z = Req().SubQuestDescription(quest.subquestStatuses[reqIndex]);

            // Text slot 2 keeps its rich text tags; every other slot has them stripped.
            if (i != 2)
            {
                z = HelperMonkey.DiscardRichText(z);
            }

            desc[i].text = z;
        }
        
    }



    // Update is called once per frame
    void Update()
    {
        // isShown starts false, so the first frame in which this requirement is active starts
        // ShowReq, and every later change starts the matching slide.
        bool s = ShouldBeActive();
        if (isShown != s)
        {
            if (!s)
            {
                StartCoroutine(HideReq());
            }
            else
            {
                StartCoroutine(ShowReq());
            }

            isShown = s;
        }

        for (int i = 0; i < num.Length; i++)
        {
            // A desired number of one or less shows no count. Otherwise the text is the fulfilled
            // amount over the desired number, and slot 2 passes true as the third argument.
            num[i].text = Req().desiredNumber <= 1 ? "" : NumberLibrary.FractionStr(Req().FulfilledAmt(quest.subquestStatuses[reqIndex]), Req().desiredNumber, i==2);
        }
    }

    SubQuest Req()
    {
        return quest.SubQuests()[reqIndex];
    }

    bool ShouldBeActive()
    {
        return quest.IndexOfFirstIncompleteSubQuest() == reqIndex;
    }

    IEnumerator ShowReq()
    {
        if(aRequirementIsShown)
        {
            yield return new WaitForSeconds(1f);
        }

        (transform as RectTransform).ZKanchoredPositionTo(Vector3.zero + (-Vector3.up * offset), time1).setIsTimeScaleIndependent().setEaseType(ease1).setDelay(0.45f).start();
        aRequirementIsShown = true;
    }
    IEnumerator HideReq()
    {
        if (aRequirementIsShown)
        {
            yield return new WaitForSeconds(1f);
        }

        (transform as RectTransform).ZKanchoredPositionTo(Vector3.zero, time2).setIsTimeScaleIndependent().setEaseType(ease2).start();
    }
}
