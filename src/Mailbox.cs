/*
 * A mailbox the player can use only while some mail in InventoryManager's mail2 list is due. Using
 * it plays a sound, opens the mail message panel for the first due item and removes that item from
 * the list. Update keeps an animation and particle effect running while mail is due and stops them
 * once none is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class MailBox : MonoBehaviour, IInteractable
{
    GameObject effectPlaying;

    public Animation animationComponent;

 

    public bool CanBeInteractedWith()
    {
        return MailCanBeCollected();
    }

    public void DetermineAction(PlayerInteraction i)
    {
        // Only button press 0 queues the action, and it is added to completeAction so the mail
        // opens when the interaction completes.
        if(i.btnPress == 0)
        i.completeAction += OpenMail;
    }

    public void OpenMail(PlayerInteraction i)
    {
        SentMail sentMail = GetMail();

        AudioManager.I().PlaySequence(AudioLibrary.Get().mailboxOpenSound);
        OpenMail_Static(sentMail);

        // The item is removed after the panel is set up, so the next use picks the next due mail.
        InventoryManager.I().mail2.Remove(sentMail);
    }

   
    public static void OpenMail_Static(SentMail sentMail)
    {
    


        UIManager.I().GetPanel<UI_MailMessage>().Init(sentMail);
    }

    public string[] FetchHeaders()
    {
        return new string[] { };
    }

    public bool MailCanBeCollected()
    {
        // The null check keeps GetMail from iterating a missing list.
        if (InventoryManager.I().mail2 == null)
        {
            return false;
        }
        return GetMail() != null;
    }

    private void Update()
    {
        if (MailCanBeCollected())
        {
            DoPlayEffect();
        }
        else
        {
            DontPlayEffect();

        }

    }

    void DoPlayEffect()
    {
        // This guard spawns the effect only once for each stretch of collectable mail, even though
        // Update calls this every frame.
        if(effectPlaying != null)
        {
            return;
        }
        animationComponent.Play();

        effectPlaying = Instantiate(GraphicsLibrary.Get().mailbox_particleEffect, transform.position + Vector3.up * 1.65f, transform.rotation);

    }

    void DontPlayEffect()
    {
        if (effectPlaying == null)
        {
            return;
        }
        animationComponent.Stop();
        NewAutoDestroy.Particles(effectPlaying);
        // Clearing the reference lets DoPlayEffect spawn a new effect when mail becomes due again.
        effectPlaying = null;

    }

    private SentMail GetMail()
    {
        // The first due item in list order wins. Mail is due on any later day, or on its own day
        // once timeOfDayInTicks reaches 360. With deliverOnDay 4, day 4 at tick 359 is not due,
        // tick 360 is due, and day 5 is due at any tick.
        for (int i = 0; i < InventoryManager.I().mail2.Count; i++)
        {
            if (GameManager.I().day > InventoryManager.I().mail2[i].deliverOnDay)
            {
                return InventoryManager.I().mail2[i];
            }
            else if (GameManager.I().day == InventoryManager.I().mail2[i].deliverOnDay && GameManager.I().timeOfDayInTicks >= 360)
            {
                return InventoryManager.I().mail2[i];
            }
        }
        return null;
    }



}
