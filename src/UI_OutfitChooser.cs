/*
 * Runs the outfit step of player creation. Left and right cycle through
 * playerCreator_possibleOutfits, and the chosen index is stored on the scene's PlayerCreatorScene.
 * Input is ignored until ready is set. If no outfit was chosen yet (index -1), the panel waits
 * half a second, picks outfit 0 and shows it. Confirm closes the panel and opens the character
 * preview. Cancel closes it and opens the UI_PlayerCreator panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_OutfitChooser : UI_Panel, IRecordInstance
{
    public static UI_OutfitChooser instance;

    public CameraSetting cs;
    //this const is going to be here, as we "already" have an existing character
    //we've created, right? so why generate a new one? haha
    public const bool skipClubhouseChoose = true;
    PlayerCreatorScene pcs;

    /// <summary>
    /// The scene object is found once and then cached.
    /// </summary>
    PlayerCreatorScene PCS()
    {
        if(pcs == null)
        {
            pcs = FindObjectOfType<PlayerCreatorScene>();
        }

        return pcs;
    }

    public void RecordInstance()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.SwitchState(cs);

        if(PCS().outfit == -1)
        {
            StartCoroutine(GetReady());
        }
        else
        {
            ready = true;
        }
    }

    /// <summary>
    /// Blocks Update, Confirm and OutfitInc until Start or GetReady sets it.
    /// </summary>
    bool ready;

    IEnumerator GetReady()
    {
        yield return new WaitForSeconds(.5f);

        // Outfit 0 is applied only if the index is still unset after the wait.
        if (PCS().outfit == -1)
        {
            PCS().outfit = 0;
            ShowOutfit();
        }

        ready = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (opening || closing)
            return;

        if (!ready)
            return;

        if (RepeatInput.I().right.now)
        {
            OutfitInc(1);
        }

        if (RepeatInput.I().left.now)
        {
            OutfitInc(-1);
        }

        if (InputController.I().CancelBtn())
        {
            BeginClose();

            UIManager.I().GetPanel<UI_PlayerCreator>();
        }

        if (InputController.I().ConfirmButton())
        {
            // With the mouse, the confirm button is ignored here. Confirm is public and keeps the
            // same open, close and ready guards.
            if (!InputController.I().UsingMouse())
            {
                Confirm();
            }
        }
    }

    public void Confirm()
    {
        if (opening || closing || !ready)
            return;

        BeginClose();

        FindObjectOfType<PlayerCreatorScene>().OpenPreviewCharacter();
    }

    public void OutfitInc(int amt)
    {
        if (!ready)
            return;

        PCS().outfit += amt;

        // The index wraps in both directions. With 4 outfits, 0 minus 1 gives -1, which becomes 3
        // after adding 4, and 3 % 4 stays 3. Going up from 3 gives 4 % 4 = 0.
        if (PCS().outfit < 0)
            PCS().outfit += ItemLibrary.Get().playerCreator_possibleOutfits.Length;

        PCS().outfit = PCS().outfit % ItemLibrary.Get().playerCreator_possibleOutfits.Length;

        ShowOutfit();
    }

    void ShowOutfit()
    {
        // The old wearable meshes are removed before the preset is applied, and the new ones are
        // put on after the texture call.
        PlayerCreator.RemoveWearableMeshes();

        PlayerCreator.AssignPreset(ItemLibrary.Get().playerCreator_possibleOutfits[PCS().outfit], true);
        InventoryManager.I().GetPlayerCharacterTexture();

        PlayerCreator.WearWearableMeshes();
    }
}
