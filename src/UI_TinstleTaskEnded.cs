/*
 * Shows a celebration when a Tinstle town project ends. Awake opens a generic modal behind the
 * panel, and Init tints that modal, switches the music, shows Tinstle celebrating and renders the
 * finished project. Closing reverses each of these steps.
 */
using UnityEngine;
using TMPro;

public class UI_TinstleTaskEnded : UI_Panel, IRecordInstance
{
    public static UI_TinstleTaskEnded instance;
    public Transform npcHook;
    UINPC tinstle;

    public MusicTag music;
    public Color modalColor;
    MusicTag oldMusic;

    public Transform tinstleTaskRenderer;
    public TMP_Text[] headerTexts;

    public void RecordInstance()
    {
        instance = this;
    }

    private void Awake()
    {
        // The modal is requested here so that UI_GenericModal.instance exists when Init sets its
        // colour.
        UIManager.I().GetPanel<UI_GenericModal>(null, 4);
    }

    public void Init(TownProjects.TownProjectTag tag)
    {
        oldMusic = MusicManager.I().currentMusic;
        MusicManager.I().TransitionToThisMusic(music, 0.01f, 0.3f);
        UI_GenericModal.instance.SetColor(modalColor);
        tinstle = UINPC.Get(NPCName.tinstle, npcHook);
        tinstle.OverrideAnimation(NPCLibrary.Get().tinstleCelebrate);
        UI_TinstleTasks_New.RenderTP_S(tag, tinstleTaskRenderer);
    }

    public override void OnPanelIsClosing()
    {
        // The fade back uses 1 instead of Init's 0.3 for its second speed.
        MusicManager.I().TransitionToThisMusic(oldMusic, 0.01f, 1f);
        UINPC.End(NPCName.tinstle);
        UI_GenericModal.CloseIfInstanced();
    }

    public void Update()
    {
        // Cancel is ignored while the panel is still opening or closing.
        if (closing || opening)
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
