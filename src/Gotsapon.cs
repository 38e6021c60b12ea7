/*
 * Runs a prize machine the player can use. A first button press moves the camera in a cutscene and
 * opens the machine's UI. Gimme plays the machine animation and the player's harvest clip, draws a
 * weighted random item and shows it. Exit restores the default camera and the normal game state
 * once that item panel is closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gotsapon : MonoBehaviour, IInteractable
{
    public CollectableItem[] possibleItems;
    List<CollectableItem> weightedItems;
    public bool CanBeInteractedWith()
    {
        return true;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if(i.btnPress == 0)
        {
            i.completeAction += OpenGotsaponUI;
        }
    }

    void Start()
    {
        weightedItems = new List<CollectableItem>();
        for(int i = 0;i < possibleItems.Length;i++)
        {
            // The first item is entered once and every other item four times, so with three items
            // the first has a 1 in 9 chance and the others 4 in 9 each.
            for(int j = 0;j < (i == 0 ? 1 : 4);j++)
            {
                weightedItems.Add(possibleItems[i]);
            }
        }
    }

    public string[] FetchHeaders()
    {
        return new string[]{

        };
    }

    public void OpenGotsaponUI(PlayerInteraction i)
    {
        StartCoroutine(OpenGotsaponUIR());
    }
    IEnumerator OpenGotsaponUIR()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        CameraLerp.instance.ChangeTarget(transform);
        CameraLerp.instance.SwitchState("gotsapon");
        CameraLerp.instance.InstantSnapToState();

        yield return new WaitForSeconds(1);

        UIManager.I().GetPanel<UI_Gotsapon>().Init(this);
    }

    public void Exit()
    {
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.InstantSnapToState();
        GameManager.I().TransitionState(GameManager.GameState.normal);
    }

    public void Gimme()
    {
        StartCoroutine(GimmeR());
    }

    IEnumerator GimmeR()
    {
        GetComponentInChildren<Animation>().Play();
        CameraLerp.instance.SwitchState("gotsapon2");

        yield return new WaitForSeconds(0.5f);

        FindObjectOfType<PlayerAnimator>().PlayClip("harvest");

        yield return new WaitForSeconds(0.5f);

        // Integer Random.Range excludes its maximum, so every list slot can be drawn.
        CollectableItem got = weightedItems[Random.Range(0,weightedItems.Count)];

        UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(
            (OobletsItem)got
        );

        // Exit waits until the item panel is closed or closing, plus 0.7 seconds.
        while(!UI_JunkGet_Simple.ClosedOrClosing())
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.7f);
        Exit();
    }


}
