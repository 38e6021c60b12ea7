/*
 * Carries out the platform calls with ordinary file and directory operations under the data
 * folder. Initialize stores the ServiceManager and creates that folder. Each other operation does
 * its file work at once, turns any failure into a result code instead of letting it escape, and
 * hands the outcome to Later, which runs the callback one frame later through a coroutine on the
 * stored manager. Until Initialize has set a manager, Later runs callbacks immediately, inside the
 * calling method.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Glumberland.Services
{
    /// <summary>
    /// The platform layer for the desktop build: one local user who is always signed in, and save
    /// files kept under Application.persistentDataPath. Paths given and returned are relative to
    /// that folder, with '/' separators. Callbacks arrive on the next frame, on the main thread.
    /// </summary>
    public class Services
    {
        public enum LoadResult { Success, FailGeneric, FileDoesNotExist, Error }
        public enum SaveResult { Success, OutOfQuota, OutOfSpace, UnknownError, Error }

        public event Action<User> UserSignOutEvent;
        public event Action SuspendEvent;
        public event Action ResumeEvent;

        ServiceManager manager;
        bool initialized;
        /// <summary>
        /// Built once per Services with id 0. GetLaunchUser and the sign-in modal both hand back
        /// this same instance.
        /// </summary>
        readonly User launchUser = new User(0, Environment.UserName);

        /// <summary>
        /// onDone runs synchronously, before Initialize returns, not on a later frame.
        /// CreateDirectory does nothing if the folder already exists.
        /// </summary>
        public void Initialize(ServiceManager sm, Action onDone)
        {
            manager = sm;
            Directory.CreateDirectory(Application.persistentDataPath);
            initialized = true;
            onDone();
        }

        public bool IsInitialized() { return initialized; }
        public bool SupportsMultipleUsers() { return false; }
        public bool SupportsNonJoystickControllers() { return true; }
        public bool RequiredControllerUserBinding() { return false; }
        public bool CanChangeGraphicsSettings() { return true; }
        public bool CanQuit() { return true; }
        public void Quit() { Application.Quit(); }

        public User GetLaunchUser() { return launchUser; }

        public void ShowUserSignInModal(bool force, Action<bool, User> onDone)
        {
            Later(() => onDone(true, launchUser));
        }

        /// <summary>
        /// Only a null user fails, because User.IsSignedIn always returns true.
        /// </summary>
        public void SetActiveUser(User user, Action<bool> onDone)
        {
            Later(() => onDone(user != null && user.IsSignedIn()));
        }

        public int GetNumberOfSaveSlots() { return 100; }
        public int GetNumberOfSavesPerSlot() { return 3; }

        /// <summary>
        /// The write itself is synchronous and replaces any existing file. Missing parent folders
        /// are created first, so a path such as "slot1/save0.txt" works on an empty data folder.
        /// </summary>
        public void SaveFileAsync(string path, string text, Action<SaveResult> onDone)
        {
            SaveResult result;
            try
            {
                string full = FullPath(path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllText(full, text);
                result = SaveResult.Success;
            }
            catch (IOException e) when ((e.HResult & 0xFFFF) == 0x70 || (e.HResult & 0xFFFF) == 0x27 || e.HResult == 28)
            {
                result = SaveResult.OutOfSpace;
            }
            catch (UnauthorizedAccessException)
            {
                result = SaveResult.Error;
            }
            catch (Exception)
            {
                result = SaveResult.UnknownError;
            }
            Later(() => onDone(result));
        }

        /// <summary>
        /// A missing file is reported without attempting a read. A failed read returns Error, not
        /// FailGeneric, and text stays null.
        /// </summary>
        public void LoadFileAsync(string path, Action<LoadResult, string> onDone)
        {
            LoadResult result;
            string text = null;
            string full = FullPath(path);
            if (!File.Exists(full))
                result = LoadResult.FileDoesNotExist;
            else
            {
                try
                {
                    text = File.ReadAllText(full);
                    result = LoadResult.Success;
                }
                catch (Exception)
                {
                    result = LoadResult.Error;
                }
            }
            Later(() => onDone(result, text));
        }

        public void GetDirectories(string path, Action<string[]> onDone)
        {
            string full = FullPath(path);
            // A folder that does not exist yields an empty array, not an error. Entries come back
            // sorted and relative: "saves" holding the folder slot1 yields "saves/slot1".
            string[] found = Directory.Exists(full) ? Directory.GetDirectories(full).Select(d => Relative(path, d)).OrderBy(d => d).ToArray() : new string[0];
            Later(() => onDone(found));
        }

        public void GetFiles(string path, Action<string[]> onDone)
        {
            string full = FullPath(path);
            string[] found = Directory.Exists(full) ? Directory.GetFiles(full).Select(f => Relative(path, f)).OrderBy(f => f).ToArray() : new string[0];
            Later(() => onDone(found));
        }

        public void DeleteDirectoryAsync(string path, Action<bool> onDone)
        {
            bool deleted;
            try
            {
                // Deletion is recursive. Any exception, including a folder that is already gone,
                // is reported as false.
                Directory.Delete(FullPath(path), true);
                deleted = true;
            }
            catch (Exception)
            {
                deleted = false;
            }
            Later(() => onDone(deleted));
        }

        static string FullPath(string path)
        {
            return Path.Combine(Application.persistentDataPath, path);
        }

        static string Relative(string parent, string child)
        {
            // Trailing separators on parent are dropped before one '/' is added, so "saves/" and
            // "saves" both give "saves/slot1".
            return parent.TrimEnd('/', '\\') + "/" + Path.GetFileName(child);
        }

        void Later(Action callback)
        {
            if (manager != null)
                manager.StartCoroutine(NextFrame(callback));
            else
                callback();
        }

        static IEnumerator NextFrame(Action callback)
        {
            // Yielding null resumes the coroutine on the next frame, so the callback runs after
            // the calling code has returned.
            yield return null;
            callback();
        }
    }

    /// <summary>
    /// The desktop's one local user: always signed in, with no profile picture.
    /// </summary>
    public class User
    {
        readonly int localID;
        readonly string displayName;

        public User(int localID, string displayName)
        {
            this.localID = localID;
            this.displayName = displayName;
        }

        public bool IsSignedIn() { return true; }
        public int GetLocalID() { return localID; }
        public string GetDisplayName() { return displayName; }
        /// <summary>
        /// Users match by local id alone; display names are ignored, and null never matches.
        /// </summary>
        public bool CompareUser(User other) { return other != null && other.localID == localID; }
        /// <summary>
        /// Unlike the Services callbacks, this one runs immediately, always with a null texture.
        /// </summary>
        public void GetPhoto(Action<Texture2D> onDone) { onDone(null); }
    }
}
