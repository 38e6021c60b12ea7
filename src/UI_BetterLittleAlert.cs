/*
 * Shows short timed alerts stacked upward on screen. Go places a new alert in an item from the
 * list, puts it just above the highest visible alert, plays a sound, animates it in and starts a
 * coroutine that fades it out once its deadline passes. Item pickups reuse a live alert with the
 * same id and count up, and doing so pushes its deadline back. All timing uses unscaled time, so
 * alerts keep expiring when the game's time scale changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Prime31.ZestKit;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_BetterLittleAlert : UI_Panel, IRecordInstance
{
    /// <summary>
    /// One alert on screen. id is used to find an alert again for merging, and timeOut is the
    /// unscaled time at which it starts fading.
    /// </summary>
    public class Alert
    {
        public string srcString;
        public RectTransform rt;
        public NumberLibrary.ColourPairing color;
        public UnityEngine.Sprite sprite;
        public float timeOut;
        public bool closing;
        public string id;
        public int itemQuantity;
        internal AudioSequence sound;
        /// <summary>
        /// Sets size and position, gives the alert a 3 second lifetime and colours the background,
        /// box and text with colours A, B and C of the pairing. The item sprite starts hidden.
        /// </summary>
        public void InitRect(float pos, float height, RectTransform rect, float width = 250f)
        {
            rt = rect;

            rt.sizeDelta = new Vector2(width, height);
            rt.anchoredPosition = new Vector2(0f, pos);

            timeOut = Time.unscaledTime + 3f;

            var text = rt.Find("box/n").GetComponent<TMP_Text>();

            text.text = srcString;
            text.color = color.C;

            rt.Find("box").GetComponent<Image>().color = color.B;
            rt.Find("box_bg").GetComponent<Image>().color = color.A;
            rt.Find("box/sprite").gameObject.SetActive(false);

            TextJustifyForNonItem(rt.Find("box/n").GetComponent<TMP_Text>());
        }

        /// <summary>
        /// Resets the deadline to 3 seconds from now, which drops any bonusDuration added in Go.
        /// </summary>
        public void Delay()
        {
            timeOut = Time.unscaledTime + 3f;
        }

        /// <summary>
        /// Counts one more pickup. The first call turns itemQuantity from 0 into "+1 Name", the
        /// next into "+2 Name". It also shows the item sprite and moves the text right to make room
        /// for it.
        /// </summary>
        public void ItemPlusPlus(CollectableItem item)
        {
            itemQuantity++;

            srcString = "+";
            srcString += itemQuantity.ToString();
            srcString += " " + item.DisplayName();

            rt.Find("box/n").GetComponent<TMP_Text>().text = srcString;
            rt.Find("box/sprite").gameObject.SetActive(true);
            rt.Find("box/sprite").GetComponent<Image>().sprite = item.Sprite;

            TextJustifyForItem(rt.Find("box/n").GetComponent<TMP_Text>());
        }

        void TextJustifyForItem(TMP_Text text)
        {
            text.margin = new Vector4(50f, 0f, 0f, 0f);
            text.alignment = TextAlignmentOptions.Left;
        }
        void TextJustifyForNonItem(TMP_Text text)
        {
            text.margin = new Vector4(0f, 0f, 0f, 0f);
            text.alignment = TextAlignmentOptions.Center;
        }
    }

    public static UI_BetterLittleAlert instance;
    public UI_ListTypeB listy;
    public void RecordInstance() { instance = this; }
    public NumberLibrary.ColourPairing[] colors;

    List<Alert> alerts;

    public float time1;
    public float time2;
    public float time3;

    public EaseType ease1;
    public EaseType ease2;
    public EaseType ease3;

    public Alert Go(string message, float height = 50f, string id="", int color = 0, float width = 250f, float bonusDuration = 0f, AudioSequence sound = null)
    {
        Alert a = new Alert();

        a.id = id;

        // Measured before the new item is added, so the new alert goes above every visible one.
        float highest = HighestPoint();

        RectTransform alertTransform = listy.AddOne().transform as RectTransform;

        // color indexes the colors array. 0 is the default look.
        a.color = colors[color];
        a.srcString = message;
        a.InitRect(highest, height, alertTransform, width);

        a.timeOut += bonusDuration;

        if (sound != null)
        {
            AudioManager.I().PlaySequence(sound);
        }
        else
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().genericAlert3);
        }

        Animate(alertTransform);

        StartCoroutine(ShowRoutine(a));
        if(alerts == null)
        {
            alerts = new List<Alert>();
        }
        alerts.Add(a);
        return a;
    }

    public void Go_Item(CollectableItem item)
    {
        Alert a = FindMatchingAlert(item.name);

        if (a != null)
        {
            a.Delay();
            a.ItemPlusPlus(item);
        }
        else
        {
            // A new item alert gets the item name as its id. ItemPlusPlus replaces the "temp" text
            // at once.
            Go("temp", 30f, item.name, 0, 300f).ItemPlusPlus(item);
        }        
    }

    /// <summary>
    /// Returns the first live alert with this id, or null. Alerts leave the list when they start
    /// fading, so a pickup during a fade starts a new alert.
    /// </summary>
    public Alert FindMatchingAlert(string id)
    {
        if(alerts == null)
        {
            return null;
        }
        for (int i = 0; i < alerts.Count; i++)
        {
            if(alerts[i].id == id)
            {
                return alerts[i];
            }
        }

        return null;
    }

    void Animate(Transform newItem)
    {
        // The whole item fades in over 0.25s, while its box rises from 60 units below and grows
        // from 80% to full size using the time1 and time2 tweens.
        RectTransform r = newItem.Find("box") as RectTransform;
        CanvasGroup c = newItem.gameObject.GetComponent<CanvasGroup>();
        c.alpha = 0f;
        c.ZKalphaTo(1f, 0.25f).setEaseType(EaseType.Linear).start();

        r.anchoredPosition = new Vector2(0f, -60f);
        r.localScale = Vector3.one * 0.8f;        
        r.ZKlocalScaleTo(Vector3.one, time1).setEaseType(ease1).start();
        r.ZKanchoredPositionTo(Vector2.zero, time2).setEaseType(ease2).start();
    }


    /// <summary>
    /// Returns the highest top edge among active items plus a 20 unit gap. For example, one alert
    /// at y 0 with height 50 gives 70. With no items, or no active ones, it returns 0.
    /// </summary>
    float HighestPoint()
    {
        float runnerUpPos = 0f;

        if(listy.items == null)
        {
            return 0f;
        }

        for (int i = 0; i < listy.items.Count; i++)
        {
            if (listy.items[i].activeSelf == false)
                continue;

            RectTransform r = listy.items[i].transform as RectTransform;

            float t = r.anchoredPosition.y + r.sizeDelta.y + 20f;

            if (t > runnerUpPos)
            {
                runnerUpPos = t;
            }

        }
        return runnerUpPos;
    }


    IEnumerator ShowRoutine(Alert alert)
    {
        // timeOut is read again every frame, so a Delay call while waiting keeps the alert up
        // longer.
        while (Time.unscaledTime < alert.timeOut)
        {
            yield return null;
        }

        alert.rt.gameObject.GetComponent<CanvasGroup>().ZKalphaTo(0f, 0.4f).start();
        // Removed before the fade finishes, so no new pickup merges into an alert that is
        // disappearing.
        alerts.Remove(alert);
        yield return new WaitForSecondsRealtime(0.4f);

        // After the 0.4s fade the item goes back to the list and its position and size are reset
        // to zero for reuse.
        listy.SleepThis(alert.rt.gameObject);
        alert.rt.anchoredPosition = Vector2.zero;
        alert.rt.sizeDelta = Vector2.zero;

    }
 }
