/*
 * Shows the tournament schedule, today's three battles, the grand prize and a join prompt, all
 * read from Tournament.Get(). Init attaches DrawDay and DrawBattle to two list handlers, then
 * draws today through DrawDay_B and the prize. It then picks the message and hides the join button
 * on defeat or when no battle remains. LetsGo checks for defeat and the ooblet count before
 * raising goAction, and Update raises cancelAction on cancel input.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_TournamentLedger : UI_Panel, IRecordInstance
{
    public static UI_TournamentLedger instance;

    public Material darkenShader;
    public ListBehaviourHandler schedule;
    public ListBehaviourHandler battlesInTodaysTournament;
    public AltButtonJuice2 letsGoBtn;
    public TMPro.TMP_Text msg;
    public Image prizeSprite;
    public ContainedText prizeText;
    public Color redColor;
    public Color purpleColor;

    public delegate void DoThis();
    public event DoThis goAction;
    public event DoThis cancelAction;

    public void RecordInstance()
    {
        instance = this;
    }
    public void Init()
    {
        // The schedule list draws four upcoming days and the battle list three opponents. Each
        // render delegate is attached before its FillList.
        schedule.renderDelegate += DrawDay;
        schedule.FillList(4);
        battlesInTodaysTournament.renderDelegate += DrawBattle;
        battlesInTodaysTournament.FillList(3);
        Tournament.Get().NextBattle();
        DrawDay_B(0, base.transform.Find("panel/today_root/today"));
        DrawPrize_Big();
        // NextBattle() returning -1 marks a finished tournament. A loss is checked first, so a
        // defeated player sees the defeat message even when no battles remain.
        bool tournEnd = Tournament.Get().NextBattle() == -1;
        if(Tournament.Get().lostABattle)
        {
            letsGoBtn.gameObject.SetActive(false);
            msg.text = "You were defeated in this tournament.";
            return;
        }
        if(tournEnd)
        {
            letsGoBtn.gameObject.SetActive(false);
            msg.text = "This tournament has ended!";
            return;
        }
        // Otherwise the prompt names the opponent at the next battle index.
        string name = StaticNPCData.Get(Tournament.Get().battleWhom[Tournament.Get().NextBattle()]).visualName;
        msg.text = "Join today's tournament and begin battle against NPCNAME?".Replace("NPCNAME", name);
    }
    private void DrawDay(int index, Transform root)
    {
        // Schedule rows are offset by one because today (day 0) is drawn separately in Init. Row 0
        // is therefore day 1, which DayText labels "Tomorrow".
        int day = index + 1;
        ContainedText dayTitle = root.Find("dayText_bg").GetComponent<ContainedText>();
        TMPro.TMP_Text modeTitle = root.Find("day/mode").GetComponent<TMPro.TMP_Text>();
        TMPro.TMP_Text desc = root.Find("day/desc").GetComponent<TMPro.TMP_Text>();
        DrawDay_C(dayTitle, modeTitle, desc, day);
        CollectableItem prize = Tournament.GrandPrize(day);
        root.Find("prize/prizeSprite").GetComponent<Image>().sprite = prize.sprite;
        root.Find("prize/text").GetComponent<TMPro.TMP_Text>().text = prize.DisplayName();
    }
    private void DrawPrize_Big()
    {
        CollectableItem prize = Tournament.GrandPrize(0);
        prizeSprite.sprite = prize.sprite;
        string pz = Tournament.GrandPrize(0).DisplayName();
        prizeText.SetText(pz);
        prizeText.transform.Find("text2").GetComponent<TMPro.TMP_Text>().text = pz;
    }
    
    /// <summary>
    /// Day offsets 0 and 1 become "Today" and "Tomorrow". Any other offset is formatted from the
    /// current game day plus the offset, e.g. offset 3 on day 10 formats day 13.
    /// </summary>
    private string DayText(int day)
    {
        string dayText = HelperMonkey.DayToString_Long(GameManager.I().day + day);
        if (day == 0)
        {
            dayText = "Today";
        }
        if (day == 1)
        {
            dayText = "Tomorrow";
        }
        return dayText;
    }
    private void DrawDay_B(int day, Transform root)
    {
        ContainedText dayT = root.GetComponentInChildren<ContainedText>();
        TMPro.TMP_Text modeTitle = root.Find("mode").GetComponent<TMPro.TMP_Text>();
        TMPro.TMP_Text desc = root.Find("desc").GetComponent<TMPro.TMP_Text>();
        DrawDay_C(dayT, modeTitle, desc, day);
    }

    private void DrawDay_C(ContainedText dayT,TMPro.TMP_Text modeTitle, TMPro.TMP_Text desc, int day)
    {
        // The day's play style comes from the tournament schedule. Its int value indexes the
        // parallel description, title and color arrays in BattleLibrary.
        Tournament.PlayStyle todaysStyle = Tournament.GetSchedule()[day];
        string dayText = DayText(day);
        dayT.SetText(dayText);
        desc.text = BattleLibrary.Get().playStyleDescriptions[(int)todaysStyle];
        modeTitle.text = BattleLibrary.Get().playStyleTitles[(int)todaysStyle];
        modeTitle.color = BattleLibrary.Get().playStyleColors[(int)todaysStyle];
    }
    private void Update()
    {
        // Cancel input is handled only while this panel is the top modal. cancelAction listeners
        // run before the panel starts closing.
        if (UIManager.I().highestModal != this)
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            if (cancelAction != null)
            {
                cancelAction.Invoke();
            }
            base.BeginClose();
        }
    }

    private void DrawBattle(int index, Transform root)
    {
        // State -1 means upcoming, 0 lost and 1 won. The battle whose index equals NextBattle() is
        // today's and gets the red color and the arrow; the others are purple.
        bool today = Tournament.Get().NextBattle() == index;
        bool lost = Tournament.Get().state[index] == 0;
        bool won = Tournament.Get().state[index] == 1;
        bool upcoming = Tournament.Get().state[index] == -1;
        root.Find("lost").gameObject.SetActive(lost);
        root.Find("won").gameObject.SetActive(won);
        root.Find("battleVals").gameObject.SetActive(upcoming);
        NPCName whom = Tournament.Get().battleWhom[index];
        Image n = root.Find("portrait").GetComponent<Image>();
        n.sprite = StaticNPCData.Get(whom).portrait;
        n.SetNativeSize();
        string nvn = "[n] <voffset=0.1em><size=90%><color=#FFFFFF75>v</color><size=100%><voffset=0em> [n]";
        nvn = nvn.Replace("[n]", (index + 1).ToString());
        UI_Panel.SetText("nvnText", root, nvn);
        UI_Panel.SetText("numText", root, (index + 1).ToString());
        root.Find("num").GetComponent<Image>().color = today ? redColor : purpleColor;
        root.Find("battleVals").GetComponent<Image>().color = today ? redColor : purpleColor;
        root.Find("arrow").gameObject.SetActive(today);
        // Upcoming battles other than today's get the darkening material and a fixed tint on the
        // portrait.
        if (Tournament.Get().state[index] == -1 && !today)
        {
            n.material = darkenShader;
            n.color = HelperMonkey.HexToColor(3638138u);
        }
    }
    public void LetsGo()
    {
        if(Tournament.Get().lostABattle)
        {
            UIManager.I().GetPanel<UI_ErrorTip>(null).Init("You were defeated in this tournament!");
            return;
        }
        // The next battle index plus one is the number of follow ooblets required, e.g. index 2
        // needs 3. A count of 1 uses the singular message.
        int height = Tournament.Get().NextBattle() + 1;
        if (OobletManager.I().NumberOfFollowBabies(true) < height)
        {
            string plr = "You need at least x ooblets!".Replace("x", height.ToString());
            if (height == 1)
            {
                plr = "You need at least x ooblet!".Replace("x", height.ToString());
            }
            UIManager.I().GetPanel<UI_ErrorTip>(null).Init(plr);
            return;
        }
        // The panel closes only when a goAction handler is attached. With none, the button does
        // nothing after the checks pass.
        if (goAction != null)
        {
            goAction.Invoke();
            base.BeginClose();
        }
    }
}
