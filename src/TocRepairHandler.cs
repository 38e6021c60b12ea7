/*
 * Rebuilds the save table of contents from the save files found on disk. AskRepair shows a
 * confirmation dialog whose confirm action calls Begin, which starts the RepairToc coroutine on a
 * lazily created singleton. RepairToc gets the save directories from MetaManager, lists and loads
 * every file through the platform service, and parses each one into a per-game group held by a
 * TocRepairer. The callbacks share a pending count and the repairToc_collectionDone flag, which
 * the coroutine polls. Once collection is done, each game's newest save becomes one table entry,
 * the table replaces the one on OobletsTOCHolder, and it is written out before the app restarts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Glumberland.Services;
using OobSave;
using TMPro;
using UnityEngine;
using Services = Glumberland.Services;

public class TocRepairHandler : MonoBehaviour
{
    static TocRepairHandler instance;

    TocRepairer tocRepairer;



    /// <summary>
    /// On the first call this creates a bare GameObject carrying this component, so no scene object
    /// needs to exist beforehand.
    /// </summary>
    internal static TocRepairHandler I()
    {
        if (instance == null) instance = new GameObject().AddComponent<TocRepairHandler>();
        return instance;
    }

    /// <summary>
    /// Only the async callbacks in RepairToc_ProcessDirectories set this, and RepairToc polls it
    /// each frame. It is the only signal that collection has finished.
    /// </summary>
    bool repairToc_collectionDone = false;

    /// <summary>
    /// The steps must run in this order: show the panel, collect every save, rebuild, write, close,
    /// then restart. Each wait uses real time, so the sequence runs the same under any time scale.
    /// </summary>
    public IEnumerator RepairToc()
    {

        UIManager.I().GetPanel<UI_Saving>().Go_Generic("Repairing...");
        yield return new WaitForSecondsRealtime(1f);

        // A fresh repairer per run, so groups from any earlier run are not carried over.
        tocRepairer = new TocRepairer();

        MetaManager.GetExistingSaves(RepairToc_ProcessDirectories);

        // Waits a frame at a time until the last directory listing or file load has counted down
        // the pending total.
        while (!repairToc_collectionDone)
        {
            yield return null;
        }
        yield return new WaitForSecondsRealtime(1f);

        // This must follow collection because it reads the groups that the load callbacks filled.
        RebuildToc();


        // Runs after RebuildToc, so the write happens once the holder's table has been replaced.
        NewSaveManager.WriteFile_TOC(null);

        yield return new WaitForSecondsRealtime(.5f);
        UI_Saving.instance.BeginClose();

        UIManager.I().GetPanel<UI_Saving>().Go_Generic("Repairing Complete!");
        yield return new WaitForSecondsRealtime(1f);

        DebugGUI.RestartApp();
    }

    /// <summary>
    /// Replaces the holder's table outright rather than merging into it, and marks it loaded so
    /// later code treats it as current.
    /// </summary>
    void RebuildToc()
    {
        var toc = new OobletsTOC();
        toc.saveGames = new List<OobletsTOC.SaveGame>();

        // Each game slot gets one entry built from its newest readable save; a game none of whose
        // saves has meta data gets none.
        for (int sg = 0; sg < tocRepairer.saveFiles.Count; sg++)
        {
            // GetNewest fills newestData, so it has to run before the null check below.
            tocRepairer.saveFiles[sg].GetNewest();
            if (tocRepairer.saveFiles[sg].newestData == null) continue;
            toc.saveGames.Add(tocRepairer.saveFiles[sg].GenerateTocEntry());
        }

        OobletsTOCHolder.I().toc = toc;
        OobletsTOCHolder.I().loaded = true;
    }

    /// <summary>
    /// Done is signalled once every directory has been listed and every file in it read, in
    /// whatever order the callbacks run; with no directories it is done at once.
    /// </summary>
    public void RepairToc_ProcessDirectories(string[] directories)
    {
        // Each directory counts as one pending unit until it is listed. For example, two
        // directories start the count at 2. If the first lists 3 files the count becomes 4, and if
        // the second lists none it drops to 3. It then reaches 0 after the three loads return.
        int pending = directories.Length;
        repairToc_collectionDone = pending == 0;
        for (int i = 0; i < directories.Length; i++)
        {
            string targetPath = directories[i];

            ServiceManager.Service.GetFiles(targetPath,
                pathsToIndividualAutoSaves =>
                {
                    // This directory's listing is done and each of its files is still to be read.
                    pending += pathsToIndividualAutoSaves.Length - 1;
                    // This covers an empty directory being the last outstanding unit, when no load
                    // callback would be left to finish the count.
                    if (pending == 0) repairToc_collectionDone = true;
                    for (int j = 0; j < pathsToIndividualAutoSaves.Length; j++)
                    {
                        // Copied into a local so that each load callback captures its own path
                        // rather than the shared loop variable.
                        string pathToIndividualAutoSave = pathsToIndividualAutoSaves[j];

                        ServiceManager.Service.LoadFileAsync(pathToIndividualAutoSave,
                            (result, content) =>
                            {
                                if (result == Services.Services.LoadResult.Success)
                                {
                                    RepairPaths_ProcessThisSaveFile(pathToIndividualAutoSave, content);
                                }
                                else
                                {
                                    Debug.LogError("could not load" + pathToIndividualAutoSave);
                                }

                                // The count goes down whether or not the load succeeded, so a
                                // failed file cannot stall the coroutine's wait.
                                if (--pending == 0)
                                {
                                    repairToc_collectionDone = true;
                                }

                            });
                    }
                });
        }
    }

    void RepairPaths_ProcessThisSaveFile(string path, string json)
    {
        // Splits on the '/' character and expects at least three segments. For example,
        // "OOBLETS_global/GAMENAME/3.sav" gives game name "GAMENAME" and save number "3".
        string[] pathInfo = path.Split("/"[0]);

        //path will contain "OOBLETS_global"
        //path will contain "GAMENAME"
        //path will contain "number.sav"
        string gameName = pathInfo[1];
        string saveNumber = pathInfo[2].Replace(".sav", "");

        // Load the data from the save file
        NewSaveManager.AllSaveableData data = null;
        bool tryFetch = true;

        // An empty file and JSON that throws while parsing are handled the same way: the file is
        // logged and skipped, and no group is created for it.
        if (string.IsNullOrEmpty(json)) tryFetch = false;
        
        if (tryFetch)
        {
            try
            {
                data = JsonUtility.FromJson<NewSaveManager.AllSaveableData>(json);
            }
            catch (Exception)
            {
                tryFetch = false;
            }
        }
        
        if(!tryFetch)
        {
            Debug.LogError("json for " + path + " is invalid, skipping");
            return;
        }

        // The group is created the first time a game name appears, so all saves of one game end up
        // in one list.
        TocRepairer_SaveFile gameSaveStuff = tocRepairer.Get(gameName);
        gameSaveStuff.datas.Add(data);
    }

    public static void Begin()
    {

        if (UI_PlatformSaveError.instance != null)
        {
            UI_PlatformSaveError.instance.BeginClose();
        }
        // Both I() calls return the same instance, so the coroutine runs on the singleton created
        // by the first call.
        I().StartCoroutine(I().RepairToc()); 
    }

    /// <summary>
    /// The confirm action starts the repair through Begin, and the cancel action goes to
    /// CanceledAsk.
    /// </summary>
    public static void AskRepair()
    {
        
        string message = "Something seems to have gone wrong with your save data, " +
            "would you like to try to repair it? (this may take a few seconds)";

        message += "\n\n";

        message += "<color=red>WARNING: Please back up your save data before doing this!</color>";

        UIManager.I().GetPanel<UI_ConfirmationDialog>(index: 1).Init(message);
        UI_ConfirmationDialog.instance.action += Begin;
        UI_ConfirmationDialog.instance.cancelAction += CanceledAsk;
    }

    static void CanceledAsk()
    {
        if (UI_MultisaveLoadGame.instance != null)
        {
            UI_MultisaveLoadGame.instance.CloseImmediate();
            UIManager.I().GetPanel<UI_MultisaveLoadGame>();
        }
    }


    /// <summary>
    /// Holds one group per game name. Get does a linear search, so a repeated name returns the
    /// existing group instead of adding a second one.
    /// </summary>
    [Serializable]
    public class TocRepairer
    {
        public List<TocRepairer_SaveFile> saveFiles;
        public TocRepairer()
        {
            saveFiles = new List<TocRepairer_SaveFile>();
        }

        public TocRepairer_SaveFile Get(string gameName)
        {

            for (int i = 0; i < saveFiles.Count; i++)
            {
                if (saveFiles[i].gameName == gameName) return saveFiles[i];
            }

            //Create it
            var saveFile = new TocRepairer_SaveFile();
            saveFile.gameName = gameName;
            saveFiles.Add(saveFile);
            return saveFile;
        }
    }
    /// <summary>
    /// Collects every parsed save of one game. GetNewest selects which one GenerateTocEntry turns
    /// into a table entry.
    /// </summary>
    [Serializable]
    public class TocRepairer_SaveFile
    {
        public List<NewSaveManager.AllSaveableData> datas;
        public string gameName;
        public TocRepairer_SaveFile()
        {
            datas = new List<NewSaveManager.AllSaveableData>();
        }

        /// <summary>
        /// This is a slot position rather than a raw save index, and it stays 0 until GetNewest
        /// finds a save with meta data.
        /// </summary>
        public int newest = 0;
        public NewSaveManager.AllSaveableData newestData;

        /// <summary>
        /// RebuildToc calls this only after GetNewest has set newestData. Each field is read in its
        /// own try, so a missing manager list logs an error and leaves that field at its default
        /// while the other fields are still filled.
        /// </summary>
        public OobletsTOC.SaveGame GenerateTocEntry()
        {
            var save = new OobletsTOC.SaveGame();
            save.gameName = gameName;
            save.latestSave = newest;

            try { save.gameDay = newestData.listOfGameManager[1].day; } catch (Exception e) { Debug.LogError(e); }
            try { save.gummies = newestData.listOfInventoryManager[1].money; } catch (Exception e) { Debug.LogError(e); }
            try { save.playerName = newestData.listOfInventoryManager[1].playerName; } catch (Exception e) { Debug.LogError(e); }
            try { save.saveFileDate = newestData.listOfMetaManager[1].saveFileDate; } catch (Exception e) { Debug.LogError(e); }

            return save;
        }

        /// <summary>
        /// Picks the save with the highest saveIndex from its meta data; saves without meta data
        /// are ignored, and with none left newestData stays null.
        /// </summary>
        public void GetNewest()
        {
            // The -1 starting values mean "none found", and they let a saveIndex of 0 still win.
            // For example, saves with indexes 4, 9 and 7 pick the second. On ties the earlier save
            // is kept, because the comparison is strict.
            int index = -1;
            int most = -1;
            for (int i = 0; i < datas.Count; i++)
            {
                var meta = HelperMonkey.SafeFetch_List(1, datas[i].listOfMetaManager);
                if(meta != null)
                {

                    if(meta.saveIndex > most)
                    {
                        most = meta.saveIndex;
                        index = i;
                    }
                }
            }

            if (index == -1) return;
            // Reduces the index to a slot position, e.g. index 13 with 5 saves per slot gives 3.
            newest = most % ServiceManager.Service.GetNumberOfSavesPerSlot();
            newestData = datas[index];
        }
    }


}
