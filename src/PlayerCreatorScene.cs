/*
 * Stages the character creator scene by pinning the player to this object's transform every frame
 * and spawning starter ooblets at clubhouse spots, where they play random dances. Once statistics
 * record at least one npcMet action, Start skips player setup and only spawns the ooblets.
 * Otherwise StartRoutine waits for the player, applies default looks, snaps the camera, opens the
 * save file creator panel and then spawns the ooblets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerCreatorScene : MonoBehaviour
{
    public int outfit = -1;
    OobletController[] ooblets;

    void Start()
    {
        outfit = -1;

        if (Stats.Statistics.instance != null)
        {
            if(Stats.Statistics.I().GetCountOfAction(Stats.ActionType.npcMet) > 0)
            {
                CreateOoblets();
                return;
            }
        }
        StartCoroutine(StartRoutine());
    }

    IEnumerator StartRoutine()
    {
        while(Player.instance == null)
            yield return null;

        // Each default takes the first entry of its library list, and the eyebrow colour follows
        // the chosen skin's matchingEyebrow.
        var randomSkinIndex = ItemLibrary.Get().playerCreator_possibleSkinColours[0];

        InventoryManager.I().playerSkinIndex = randomSkinIndex;
        InventoryManager.I().hair = ItemLibrary.Get().playerCreator_possibleHairs[0];
        InventoryManager.I().eyebrowColour = ItemLibrary.Get().playerSkins[InventoryManager.I().playerSkinIndex].matchingEyebrow;
        InventoryManager.I().hairColor = ItemLibrary.Get().playerCreator_possibleHairColours[0];
        PlayerCreator.RefreshHairAndHats();

        InventoryManager.I().GetPlayerCharacterTexture();

        CameraLerp.instance.SwitchState(SceneData.instance.cameraSetting);
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.InstantSnapToState();

        UIManager.I().GetPanel<UI_SaveFileCreator2>();

        CreateOoblets();
    }

    void CreateOoblets()
    {
        string[] oommies = OobletLibrary.Get().clubStarterOoblets;
        ooblets = new OobletController[5];

        // Index 0 is skipped, so slot 0 of ooblets stays null. Each index is cast to a Clubhouse
        // value whose name must match a scene object. A clone of the template is spawned there
        // with yaw -131, then shifted by (-0.6, 0, -1) and doubled in scale.
        for (int i = 1; i < oommies.Length; i++)
        {
            Clubhouse chmodule = (Clubhouse)i;
            OobletStats ooblet = OobletLibrary.Get().GetTemplate(oommies[i]).Clone();

            Transform spot = GameObject.Find(chmodule.ToString()).transform;

            var x = ooblet.oobletType.SpawnOoblet(ooblet, spot.position, Quaternion.Euler(new Vector3(0f, -131f, 0f)));
            x.transform.position -= new Vector3(0.6f, 0f, 1f);
            x.transform.localScale *= 2f;
            OobletController xd = x.GetComponent<OobletController>();
            ooblets[i] = xd;
            xd.GetAnimator();
            xd.OverrideIdle(OobletLibrary.Get().standardIdles[0]);
        }

        StartCoroutine(OobletDanceTick());
    }

    IEnumerator OobletDanceTick()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
            // Random.Range with int arguments excludes the maximum, so with five slots this picks
            // slots 1 to 4 and never the unfilled slot 0.
            PlayAnAnimation(ooblets[UnityEngine.Random.Range(1, ooblets.Length)]);
            
        }
    }

    void PlayAnAnimation(OobletController OC)
    {
        OC.OverrideAnimation(OobletLibrary.Get().GetRandomClip(OC.RigType()), "Stubby_spin");
        OC.PlayOnceInitialized(1f);
    }


    /// <summary>
    /// Overrides any other movement by putting the player back on this transform every frame.
    /// </summary>
    void Update()
    {
        if(Player.instance != null)
        {
            Player.instance.transform.position = transform.position;
            Player.instance.transform.rotation = transform.rotation;
        }
        
    }

    public void OpenPreviewCharacter()
    {
        UIManager.I().GetPanel<UI_PreviewCharacter>();
    }
}
