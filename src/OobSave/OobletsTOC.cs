/*
 * Keeps a table of contents of save games, with one SaveGame summary per named game plus the EULA
 * flag, reached through OobletsTOCHolder.I(). LoadIfNull reads ooblets_toc.sav through the
 * platform service when nothing is loaded or a reload is forced. A missing file leads to a new
 * table, and a failure shows an error popup offering a retry. HasSaves reports false until the
 * holder reports Loaded.
 */
using System;
using System.Collections.Generic;
using Glumberland.Services;
using UnityEngine;

namespace OobSave
{
    [System.Serializable]
    public class OobletsTOC
    {
        [System.Serializable]
        public class SaveGame
        {
            public string gameName;
            public int latestSave;
            public int gummies;
            public long saveFileDate;
            public int gameDay;
            public string playerName;
        }
        public List<SaveGame> saveGames;
        public bool eulaAgreed;

        public static bool everAttempted = false;
        public static OobletsTOC Get()
        {
            return OobletsTOCHolder.I().Get();
        }

        public static bool HasSaves()
        {
            if (!OobletsTOCHolder.Loaded())
                return false;
            if (Get().saveGames == null || Get().saveGames.Count == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Names match case-insensitively through ToLower, so "Farm" and "farm" share one entry. On
        /// a miss, a new entry with that name is appended, or null is returned when createIfAbsent
        /// is false. A null gameName throws at ToLower.
        /// </summary>
        public SaveGame GetSave(string gameName, bool createIfAbsent = true)
        {
            if (saveGames == null)
                saveGames = new List<SaveGame>();
            for (int i = 0; i < saveGames.Count; i++)
            {
                if (saveGames[i].gameName.ToLower() == gameName.ToLower())
                {
                    return saveGames[i];
                }
            }
            if (createIfAbsent)
            {
                saveGames.Add(new SaveGame());
                saveGames[saveGames.Count - 1].gameName = gameName;
                return saveGames[saveGames.Count - 1];
            }
            return null;
        }

        /// <summary>
        /// Updates or creates the summary for gameName in memory only; this method writes nothing
        /// to disk.
        /// </summary>
        public static void LogSave(string gameName, MetaManager mm, InventoryManager inv, GameManager gm)
        {
            if(Get() == null)
                return;
            SaveGame save = Get().GetSave(gameName);
            save.latestSave = mm.saveIndex_capped;
            save.gummies = inv.money;
            save.saveFileDate = mm.saveFileDate;
            save.gameDay = gm.day;
            save.playerName = inv.playerName;
        }

        /// <summary>
        /// Passing false means an unknown name creates nothing and simply returns.
        /// </summary>
        public static void SaveWasDeleted(string gameName)
        {
            SaveGame save = Get().GetSave(gameName, false);
            if (save == null)
                return;
            Get().saveGames.Remove(save);
        }

        public static void LoadIfNull(Action onComplete)
        {
            LoadIfNull(onComplete, false);
        }

        public static void LoadIfNull(Action onComplete, bool forceReload)
        {
            if (!everAttempted)
            {
                Debug.Log("attempting first time here!!");
                everAttempted = true;
            }
            Debug.Log("trying to load");

            // retryAction re-enters LoadIfNull with the same arguments, while continueAction
            // starts a new table with New() and then calls onComplete.
            Action retryAction = () =>
            {
                LoadIfNull(onComplete, forceReload);
            };
            Action continueAction = () =>
            {
                OobletsTOCHolder.I().New();
                onComplete();
            };
            // When the table is already loaded and no reload is forced, file access is skipped and
            // onComplete runs synchronously.
            if (forceReload || !OobletsTOCHolder.Loaded())
            {
                ServiceManager.Service.LoadFileAsync("ooblets_toc.sav", (success, json) =>
                {
                    switch (success)
                    {
                        case Services.LoadResult.FailGeneric:
                            Debug.Log("Couldn't load the toc.");
                            ShowLoadErrorPopup(retryAction, continueAction, "fail", false);
                            break;
                        case Services.LoadResult.Success:
                            // A file that loads but does not parse leaves the holder unloaded,
                            // which separates a corrupt file from a missing one; only this path
                            // shows the repair button.
                            OobletsTOCHolder.LoadFromJSON(json);
                            if (!OobletsTOCHolder.Loaded())
                            {
                                Debug.Log("Loaded the toc but couldn't load from json.");
                                ShowLoadErrorPopup(retryAction, continueAction, "json", true);
                            }
                            else
                            {
                                onComplete();
                            }
                            break;
                        // A missing file is handled like a first run: a new table is made and
                        // loading continues without a popup.
                        case Services.LoadResult.FileDoesNotExist:
                            OobletsTOCHolder.I().New();
                            onComplete();
                            break;
                    }
                });
            }
            else
            {
                onComplete();
            }
        }

        private static void ShowLoadErrorPopup(Action retryAction, Action continueAction, string cause, bool displayRepairBtn)
        {
            var popup = UIManager.I().GetPanel<UI_PlatformSaveError>();
            popup.SetLoadError(retryAction, null, "error: " + cause);
            if (displayRepairBtn)
                UI_PlatformSaveError.instance.DisplayRepair();
        }

        /// <summary>
        /// Builds one relative path per save game, in table order. A game named Farm gives
        /// "SaveData/Farm", and a null list gives an empty array.
        /// </summary>
        public string[] GetAllDirectories()
        {
            string[] names = new string[saveGames == null ? 0 : saveGames.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = "SaveData/" + saveGames[i].gameName;
            }
            return names;
        }

        /// <summary>
        /// Counts stored games, treating a missing table or list as zero, and compares the count
        /// with the platform's slot count. For example, 3 games with 3 slots returns true.
        /// </summary>
        public static bool ReachedGameCap()
        {
            return (Get() == null ? 0 : Get().saveGames == null ? 0 : Get().saveGames.Count) >= ServiceManager.Service.GetNumberOfSaveSlots();
        }
    }
}
