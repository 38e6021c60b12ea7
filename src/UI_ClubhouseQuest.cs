/*
 * Shows one clubhouse's quest in a themed panel. Init sets the header and colours, then shows the
 * active quest, or else the next quest from the clubhouse's list at the stored index, or an error
 * tip when there is none. AcceptQuest starts the quest, has ClubhouseQuestInteractor spawn any
 * deposit box, and closes the panel. Closing, by button or by cancel input, leads to
 * OnPanelIsDestroyed, which restores the camera and game state through the interactor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_ClubhouseQuest : UI_Panel, IRecordInstance
{
    public static UI_ClubhouseQuest instance;
    public Transform questRoot;

    private QuestStatus questToShow;
    public AltButtonJuice2 acceptBtn;
    private bool questAlreadyInProgress;

    /// <summary>
    /// This is indexed by the Clubhouse enum's integer value, one entry per clubhouse in enum
    /// order.
    /// </summary>
    public ClubhouseSpecificUI[] gfx;
    public ContainedText header1; public TMP_Text header2;

    [System.Serializable]
    public class ClubhouseSpecificUI
    {
        public Color c_header1BG, c_header1Text, c_header2Color, c_questText, c_questbg, c_modal;
        public Mesh clipboard;
    }

    public Image modalbg;
    public GameObject active;

    public void RecordInstance()
    {
        instance = this;

    }

    public void Init(QuestStatus clubhouseQuest, Clubhouse ch)
    {
        header1.SetText(("[ch] todoozies").Replace("[ch]", ch.ToString()));

        ApplyClubhouseGFx(gfx[(int)ch]);

        // The in-progress flag is taken before questToShow may be replaced by a new quest. While a
        // quest is in progress, the active marker shows and accept is disabled.
        questAlreadyInProgress = clubhouseQuest != null;
        active.SetActive(questAlreadyInProgress);
        questToShow = clubhouseQuest;


        if (questToShow == null)
        {
            questToShow = GetUninitiatedQuest(clubhouseQuest, ch);
            
        }

        if (questToShow == null)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("There are no more clubhouse quests to do!");
            // The accept button's parent and the quest view are hidden, so AcceptQuest's
            // activeInHierarchy check refuses to start a null quest.
            acceptBtn.transform.parent.gameObject.SetActive(false);
            questRoot.gameObject.SetActive(false);
            return;
        }

        QuestSection.Static_RenderQuest_NotRunning(questRoot, questToShow);
        if (questAlreadyInProgress)
            acceptBtn.Disable();
    }

    public void ApplyClubhouseGFx(ClubhouseSpecificUI gfx)
    {
        header1.container.GetComponent<Image>().color = gfx.c_header1BG;
        header1.textComponent.color = gfx.c_header1Text;
        header2.color = gfx.c_header2Color;

        questRoot.transform.Find("bg").GetComponent<Image>().color = gfx.c_questbg;
        questRoot.GetComponentInChildren<ContainedText>().textComponent.color = gfx.c_questText;
        GetComponentInChildren<MeshFilter>().sharedMesh = gfx.clipboard;

        questRoot.transform.Find("bg/corner1").GetComponent<Image>().color  = gfx.c_questbg;
        questRoot.transform.Find("bg/corner2").GetComponent<Image>().color  = gfx.c_questbg;

        modalbg.color = gfx.c_modal;

    }

    private QuestStatus GetUninitiatedQuest(QuestStatus clubhouseQuest, Clubhouse ch)
    {
        // The index array is resized to the enum's length so that indexing by clubhouse cannot go
        // past its end when clubhouses are added.
        WorldManager.I().currentClubhouseQuestIndices = HelperMonkey.ResizeArray(WorldManager.I().currentClubhouseQuestIndices, System.Enum.GetNames(typeof(Clubhouse)).Length);
        int qsIndex = WorldManager.I().currentClubhouseQuestIndices[(int)ch];

        QuestStatus[] qss = null;
        // A clubhouse without a case leaves qss null.
        switch (ch)
        {
            case Clubhouse.frunbuns:
                qss = QuestLibrary.Get().frunbuns_clubhouseQuests;
                break;

            case Clubhouse.mossprouts:
                qss = QuestLibrary.Get().mossprouts_clubhouseQuests;
                break;

            case Clubhouse.mimpins:
                qss = QuestLibrary.Get().mimpins_clubhouseQuests;
                break;

            case Clubhouse.peaksnubs:
                qss = QuestLibrary.Get().peaksnubs_clubhouseQuests;
                break;
        }

        return HelperMonkey.SafeFetch(qsIndex, qss);

    }

    public void AcceptQuest()
    {
        // This guard stops a quest from being accepted twice or while the button is hidden.
        if (!acceptBtn.gameObject.activeInHierarchy || acceptBtn.IsDisabled())
            return;
        QuestManager.I().InitiateQuest(NPCName.nobody, questToShow, true);
        acceptBtn.Disable();
        // Passing true makes a new deposit quest's box play its PoofInit.
        FindObjectOfType<ClubhouseQuestInteractor>().RefreshWorld(true);
        BeginClose();
    }

    public override void OnPanelIsDestroyed()
    {
        // This runs on any close, accepted or cancelled, and gives control back to normal play.
        FindObjectOfType<ClubhouseQuestInteractor>().Return();
    }

    private void Update()
    {
        // Once closing, further cancel presses are ignored, so BeginClose is not called again.
        if (closing)
            return;


        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
