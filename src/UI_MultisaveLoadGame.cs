/*
 * Lists the saves found in the save table of contents and lets the player load or delete them.
 * Refresh resets the list and normalises path separators. It then wraps each directory in a
 * SortHelper, sorts the helpers by minutes since the last save and fills the list. Deleting goes
 * through a confirmation dialog and the saving panel. FinishFinishDelete then deletes the
 * directory asynchronously, updates and rewrites the table of contents, and refreshes. The list's
 * select delegate sets the selection; with a mouse, right-clicking a save starts the same delete
 * flow.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_MultisaveLoadGame : UI_Panel, IRecordInstance
{
    public static UI_MultisaveLoadGame instance;
    public UI_List saves;
    SortHelper[] saveDatas;

    [System.NonSerialized]
    int selectedSave = -1;
    public ListBehaviourHandler savesLbh;

    string deleteThisDirectory;
    string deleteThis_gameName;
    public void RecordInstance() { instance = this; }

    void Start()
    {
        Refresh();
    }

    void Refresh()
    {
        UnblockInteractions();
        savesLbh.Reset();
        // −1 means nothing is selected, and DeleteSave does nothing in that state.
        selectedSave = -1;

        if (!OobSave.OobletsTOC.HasSaves())
        {
            return;
        }

        Debug.Log("did refresh B");
        var dirs = OobSave.OobletsTOC.Get().GetAllDirectories();
        foreach(var d in dirs)
        {
            Debug.Log(d);
        }
        for(int i=0; i<dirs.Length;i++)
        {
            // Backslashes become forward slashes so that GameName's split on "/" works. For
            // example, "saves\game1" becomes "saves/game1", whose name is "game1".
            dirs[i] = dirs[i].Replace("\\", "/");
        }

        saveDatas = CollectSaveDatas(dirs);

        savesLbh.renderDelegate += RenderLoadButton;
        savesLbh.selectDelegate += SelectLoadButton;
        // Right-click delete is hooked only if the mouse is in use at the moment Refresh runs.
        if (InputController.I().UsingMouse())
        {
            savesLbh.rightClickDelegate += DeleteSave2;
        }
        savesLbh.FillList(saveDatas.Length);
    }

    void SelectLoadButton(int index, Transform root)
    {
        selectedSave = index;
    }
    void RenderLoadButton(int index, Transform root)
    {
        var helper = saveDatas[index];

        long millisec = helper.GetDateOfSave();
        System.DateTime dt = new System.DateTime(millisec);

        var sinceSave = UI_NewMainMenu.GetTimeSpan(System.DateTime.UtcNow - dt);
        SetText("date", root, "Last Played: <color=white>[n]</color>".Replace("[n]", sinceSave));
        SetText("name", root, GetPlayerName(helper));
        SetText("gummies", root, GetGummies(helper).ToString());
        // gameDay counts from zero, so day 0 is shown as "Day 1".
        SetText("day", root, "Day " + (GetDay(helper)+1).ToString());
        root.Find("btn/color").GetComponent<Image>().color = new Color(0, 0, 0, 0);
    }

    SortHelper[] CollectSaveDatas(string[] directories)
    {
        var helpers = new SortHelper[directories.Length];
        for(int i=0; i< directories.Length;i++)
        {
            int helperI = i;
            helpers[helperI] = new SortHelper();
            helpers[helperI].directory = directories[helperI];
            // Minutes are worked out once and cached, so the sort compares fixed values.
            helpers[helperI].minutes = helpers[helperI].GetTimeSpanInMinutes();
        }

        // Sorting ascending puts the newest save first. For example, saves from 5 and 120 minutes
        // ago are listed in that order.
        System.Array.Sort( helpers, (SortHelper x, SortHelper y) =>
        {
            return x.minutes.CompareTo(y.minutes);            
        });

        return helpers;
    }

    void Update()
    {
        // Input is ignored while a confirmation dialog or the saving panel exists.
        if (UI_ConfirmationDialog.instance != null) { return; }
        if (UI_Saving.instance != null) { return; }
        if (UI_Saving.instance != null) { return; }

        if (InputController.I().CancelBtn())
        {
            // Cancel restarts the whole app rather than closing this panel.
            DebugGUI.RestartApp();
        }
        if (!InputController.I().UsingMouse())
        {
            // Without a mouse, the secondary button deletes the selected save.
            if (InputController.I().SecondaryBtn_UI())
            {
                DeleteSave();
            }
        }
    }

    public class SortHelper
    {
        public string directory;
        public int minutes;

        [System.NonSerialized]
        OobSave.OobletsTOC.SaveGame tocEntry;
        public string GameName()
        {
            // The directory field itself is rewritten to the capitalised form. The name returned
            // is the second "/"-separated segment, so "a/b/c" gives "b".
            if (directory.Contains("gamefrom"))
            {
                directory = directory.Replace("gamefrom", "gameFrom");
                directory = directory.Replace("monday", "Monday").Replace("tuesday", "Tuesday").Replace("wednesday", "Wednesday").Replace("thursday", "Thursday").Replace("friday", "Friday").Replace("saturday", "Saturday").Replace("sunday", "Sunday");
            }
            Debug.Log(directory);

            return directory.Split(new string[] { "/" }, System.StringSplitOptions.None)[1];
        }

        public OobSave.OobletsTOC.SaveGame GetTOCEntry()
        {
            // The table-of-contents entry is looked up on the first call and cached; it is not
            // serialised.
            if (tocEntry == null) { 
                tocEntry = OobSave.OobletsTOC.Get().GetSave(GameName());}
            return tocEntry;
        }

        public System.TimeSpan GetTimeSinceSave()
        {
            System.DateTime dt = new System.DateTime(GetDateOfSave());
            return System.DateTime.UtcNow - dt;
        }
        public long GetDateOfSave()
        {
            return GetTOCEntry().saveFileDate;
        }
        public int GetTimeSpanInMinutes()
        {
            // Rounded down to whole minutes, so 90.7 minutes becomes 90.
            return (int)System.Math.Floor(GetTimeSinceSave().TotalMinutes);
        }
    }

    public int GetDay(SortHelper sh)
    {
        return sh.GetTOCEntry().gameDay;
    }
    public int GetGummies(SortHelper sh)
    {
        return sh.GetTOCEntry().gummies;
    }
    public string GetPlayerName(SortHelper sh)
    {
        return sh.GetTOCEntry().playerName;
    }

    public void LoadGame(GameObject btn)
    {
        // Interactions are blocked before the load starts. The button's position in the UI_List
        // picks the save.
        BlockInteractions();

        int index = saves.GetIndex(btn);
        string directory = saveDatas[index].directory;

        Debug.Log("loading " + directory);
        MetaManager.I().LoadGameViaPath(directory);
    }

    public void DeleteSave()
    {
        if (selectedSave == -1) { return; }
        // The directory and game name are kept in fields so that the later dialog and saving-panel
        // callbacks can use them.
        deleteThisDirectory = saveDatas[selectedSave].directory;
        deleteThis_gameName = saveDatas[selectedSave].GameName();
        string msg = "are you sure you want to delete this ([playername]) save file?".Replace("[playername]", GetPlayerName(saveDatas[selectedSave]));
        UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init( msg);
        UI_ConfirmationDialog.instance.action += FinishDelete;
    }

    public void DeleteSave2(int index, Transform root)
    {
        selectedSave = index;
        DeleteSave();
    }

    public void FinishDelete()
    {
        UIManager.I().GetPanel<UI_Saving>().Go_Delete();
        UI_Saving.instance.action += FinishFinishDelete;
    }

    public void FinishFinishDelete()
    {
        // Interactions stay blocked until Refresh unblocks them. On success the table of contents
        // is rewritten first, and Refresh runs in its callback. On failure Refresh runs at once
        // and an error is logged.
        BlockInteractions();
        System.Action refreshAction = () => { Refresh(); };
        ServiceManager.Service.DeleteDirectoryAsync(deleteThisDirectory, (bool result) =>
        {
            if (result)
            {
                OobSave.OobletsTOC.SaveWasDeleted(this.deleteThis_gameName);
                OobSave.NewSaveManager.WriteFile_TOC(refreshAction);
            }
            else
            {
                refreshAction();
                Debug.LogError("something went wrong deleting save");
            }

        });
    }
}
