/*
 * Shows one SentMail as a letter in one of three layouts chosen by its template. The message is
 * typed out by NewScrollingText, and the EndLetter coroutine waits for it to finish, then writes
 * the sign-off and sets canClose. Done, from the button or cancel, first skips the typing. It
 * closes only once canClose is set, and then plays the close sound and passes any gift to the
 * reward panel. The hanker layout also lists each hanker NPC's wanted item, and the badge layout
 * lists the badge's custom rewards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_MailMessage : UI_Panel, IRecordInstance
{
    public static UI_MailMessage instance;
    public TMP_Text btnText;
    public bool canClose;

    private SentMail mail;
    private NewScrollingText message;

    public RectTransform defaultMail;
    public RectTransform hankerMail;
    public RectTransform badgeMail;
    public ListBehaviourHandler hanker_list;
    public ListBehaviourHandler decree_list;
    public TMP_Text decreesHeaders;
    public TMP_Text decreesHeaders2;
    public const string decree_plural = "This decree has been issued:";
    public const string decree_singular = "These decrees have been issued:";
    Reward[] customs;
    public void RecordInstance() { instance = this; }
    /// <summary>
    /// Only the layout that matches the template is switched on; the others are left as they are.
    /// </summary>
    public void Init(SentMail sentMail)
    {
        mail = sentMail;
        switch (sentMail.template)
        {
            case SentMail.MailMessageTemplate.normal:
                defaultMail.gameObject.SetActive(true);
                Init_Normal();
                break;
            case SentMail.MailMessageTemplate.hanker:
                hankerMail.gameObject.SetActive(true);
                Init_Hanker();
                break;
            case SentMail.MailMessageTemplate.customBadge:
                badgeMail.gameObject.SetActive(true);
                Init_Badge();
                break;
        }
        AudioManager.I().PlaySequence(AudioLibrary.Get().mailLetterOpenSound);
    }
    public void Init_Normal()
    {
        // "nobody" stays as the name when fromWhom is NPCName.nobody.
        string fromWhom = "nobody";
        if (mail.fromWhom!= NPCName.nobody) { fromWhom = StaticNPCData.Get(mail.fromWhom).visualName; }

        defaultMail.Find("addressPlayer").GetComponent<TMP_Text>().text = "To: " + InventoryManager.I().playerName;
        defaultMail.Find("fromwhom").GetComponent<TMP_Text>().text = "From: " + fromWhom;
        TMP_Text end = defaultMail.Find("msg/end").GetComponent<TMP_Text>();
        message = defaultMail.Find("msg").GetComponent<NewScrollingText>();
        // The box height comes from the text after the player name is filled in, so it fits the
        // text that is actually written.
        var replaced =  StandardReplacer( mail.mailTemplate.Message);
        (message.transform as RectTransform).sizeDelta = message.CalculateHeight(replaced);
        message.BeginWrite(replaced);
        end.text = "";
        // The button uses the enum name from ToString, not the visual name.
        btnText.text = "thanks " + mail.fromWhom.ToString() + "!";

        // customSender changes only the sign-off. The "From:" line above already shows the NPC
        // name.
        if (!string.IsNullOrEmpty(mail.mailTemplate.customSender))
        {
            fromWhom = mail.mailTemplate.customSender;
        }

        StartCoroutine(EndLetter(fromWhom, end));
    }
    public void Init_Hanker()
    {
        hankerMail.Find("addressPlayer").GetComponent<TMP_Text>().text = "To: " + InventoryManager.I().playerName;
        hankerMail.Find("fromwhom").GetComponent<TMP_Text>().text = "From: Hankerbot";
        TMP_Text end = hankerMail.Find("end").GetComponent<TMP_Text>();
        message = hankerMail.Find("msg").GetComponent<NewScrollingText>();
        // Unlike the other layouts, this one does not resize the message box.
        message.BeginWrite(StandardReplacer(mail.customMessage));
        btnText.text = "thanks Hanker Bot!";

        StartCoroutine(EndLetter("HANKERBOT", end));

        hanker_list.renderDelegate += DrawHanker;
        // One row for each NPC in WorldManager's hankerNPCs.
        hanker_list.FillList(WorldManager.I().hankerNPCs.Count);
    }

    public void Init_Badge()
    {
        badgeMail.Find("addressPlayer").GetComponent<TMP_Text>().text = "To: " + InventoryManager.I().playerName;
        TMP_Text end = badgeMail.Find("msg/end").GetComponent<TMP_Text>();
        message = badgeMail.Find("msg").GetComponent<NewScrollingText>();
        var replaced = StandardReplacer(mail.mailTemplate.Message);
        (message.transform as RectTransform).sizeDelta = message.CalculateHeight(replaced);
        message.BeginWrite(replaced);
        end.text = "";
        btnText.text = "thanks " + mail.fromWhom.ToString() + "!";

        string fromWhom = "nobody";
        if (mail.fromWhom != NPCName.nobody) { fromWhom = StaticNPCData.Get(mail.fromWhom).visualName; }
        if (!string.IsNullOrEmpty(mail.mailTemplate.customSender))
        {
            fromWhom = mail.mailTemplate.customSender;
        }

        StartCoroutine(EndLetter(fromWhom, end));

        // helperInt holds the badge tag for this kind of mail.
        var badge = Badges.BadgeObject.Get((Badges.BadgeTag) mail.helperInt);
        customs = badge.CustomRewardsOnly();
        decree_list.renderDelegate += DrawDecree;
        decree_list.FillList(customs.Length);

        // The header constant is picked from how many custom rewards there are.
        string headerTxt = customs.Length >= 2 ? decree_singular : decree_plural;
        decreesHeaders.text = headerTxt;
        decreesHeaders2.text = badge.badgeName;
    }

    /// <summary>
    /// customs is filled by Init_Badge before FillList, so rows can only be drawn after that.
    /// </summary>
    void DrawDecree(int index, Transform root)
    {
        var unlock = customs[index];
        root.Find("txtA").GetComponent<TMP_Text>().text = unlock.customUnlockDescription_nonLocalized;
    }

    void DrawHanker(int index, Transform root)
    {
        var hanker = WorldManager.I().hankerNPCs[index];
        var item = NPCStatus.Get(hanker).hanker;
        root.Find("txtA").GetComponent<TMP_Text>().text= StaticNPCData.Get(hanker).visualName + " has a hanker for:";
        root.Find("txtB").GetComponent<TMP_Text>().text = item.DisplayName(false).ToUpper();
        root.Find("itmSprite").GetComponent<Image>().sprite = item.Sprite;
        var i = root.Find("portrait_bg/portrait").GetComponent<Image>();
        i.sprite = StaticNPCData.Get(hanker).portrait;
        // SetNativeSize sizes the portrait to its sprite's pixel size, so portraits of different
        // sizes keep their proportions.
        i.SetNativeSize();
    }

    /// <summary>
    /// Polls once per frame until typing is complete, then pauses 0.1 s in real time. canClose is
    /// set even when there is no end text to fill.
    /// </summary>
    IEnumerator EndLetter(string sender, TMP_Text xxText)
    {
        while (!message.IsComplete())
        {
            yield return null;
        }

        yield return new WaitForSecondsRealtime(0.1f);

        if (xxText!=null) { 
            xxText.text = "- " + sender + " xx"; }

        canClose = true;
    }
    public void Done()
    {
        // A press during typing only finishes the text. Another press is ignored until EndLetter
        // has set canClose at least 0.1 s later.
        if (!message.IsComplete()) { message.End(); return; }
        if (!canClose) { return; }

        BeginClose();

        AudioManager.I().PlaySequence(AudioLibrary.Get().mailLetterCloseSound);
        // The gift panel is opened after BeginClose has started.
        if (mail.HasGift())
        {
            UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(mail.Gift().AsRewards(), NPCName.nobody);
        }
    }

    // Cancel on the open letter does what its button does.
    void Update()
    {
        if (!closing && UIManager.I().highestModal == this && InputController.I().CancelBtn()) { Done(); }
    }
    string StandardReplacer(string t)
    {
        // Both spellings of the placeholder are replaced with the player's name.
        return t.Replace("[PLAYERNAME]", InventoryManager.I().playerName).Replace("[PLAYER NAME]", InventoryManager.I().playerName);
    }
}
