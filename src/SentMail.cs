/*
 * A scheduled mail built from a SendableMailData template or from custom fields. SendMailMessage
 * sets the delivery day relative to the current game day and passes the mail to the inventory
 * manager. Gift() prefers a custom gift over the template's items, and Save() serialises the mail
 * through OobSave.SentMail_Save.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SentMail : SaveableClass
{
    public SendableMailData mailTemplate;    
    public NPCName fromWhom;
    public int deliverOnDay;
    public MailMessageTemplate template;
    public int helperInt;
    public enum MailMessageTemplate
    {
        normal,
        hanker,
        customBadge
    }
    public bool hasCustomGift;
    public ItemLibrary.ItemAndAmountGroup customGift;


    /// <summary>
    /// The new modifier hides the base members, so code typed as SaveableClass sees the base
    /// properties instead.
    /// </summary>
    public new int savedIndex { get; set; }
    public new bool isSaved { get; set; }
    public string customMessage="";

    public SentMail() { }
     
    public SentMail(SendableMailData mm, NPCName sender, int relativeDay = 1)
    {
        this.mailTemplate = mm;
        
        this.fromWhom = sender;
        // Sent on day 5 with the default offset of 1, the mail gets deliverOnDay 6.
        deliverOnDay = GameManager.I().day + relativeDay;
        
    }

    public static SentMail SendMailMessage(SendableMailData dat, NPCName fromWhom, int relativeDay = 1)
    {
        SentMail sentMail = new SentMail(dat, fromWhom, relativeDay);
        
       
        InventoryManager.I().SendMail(sentMail);
        return sentMail;
    }

    public ItemLibrary.ItemAndAmountGroup Gift()
    {
        if (!HasGift())
        {
            return null;
        }
        if (!hasCustomGift)
        {
            return mailTemplate.giftItems;
        }
        return customGift;
    }

    public bool HasGift()
    {
        if (hasCustomGift)
        {
            return true;
        }
        // A template gift counts only if it has at least one item.
        return (mailTemplate != null && mailTemplate.giftItems != null && mailTemplate.giftItems.items!=null && mailTemplate.giftItems.items.Length>0);
        
    }

    public void Save()
    {
        OobSave.SentMail_Save ss = new OobSave.SentMail_Save();
        ss.Save(this);
    }
}
