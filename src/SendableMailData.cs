/*
 * Authorable mail content: a message shown with highlight formatting, an optional sender name and
 * gift items. Send schedules it from an NPC inDays days ahead, one day by default.
 */
using UnityEngine;

[System.Serializable]
public class SendableMailData : ReferenceableObject
{
    [TextArea(15, 20)]
    [SerializeField] public string message;
    [SerializeField] public string customSender;

    public string Message
    {
        get
        {
            return GraphicsLibrary.Highlight(message);
        }
    }

    [SerializeField] public ItemLibrary.ItemAndAmountGroup giftItems;

    public SentMail Send(NPCName npc, int inDays = 1)
    {
       return SentMail.SendMailMessage(this, npc, inDays);
    }
    
}
