/*
 * Converts between saveable asset references and string ids, so save data can store assets as UUID
 * strings and resolve them again on load. GetRef and its list and array forms write each object's
 * referenceUUID, with the text "null" for a missing object. LoadRef turns such strings back into
 * objects by scanning the SaveableReferencesList, and Load and Save are empty hooks that do
 * nothing unless a subclass overrides them.
 */
namespace OobSave {
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class SaveyDavey {

        /// <summary>
        /// These are runtime-only load state, and NonSerialized keeps both fields out of the
        /// serialized save data.
        /// </summary>
        [NonSerialized]
        public SaveableClass loaded = null;
        [NonSerialized]
        public bool isLoaded = false;
        public static NewSaveManager SM() {
            return NewSaveManager.I();
        }
        public static NewSaveManager.AllSaveableData SD() {
            return NewSaveManager.I().asd;
        }

        public string GetRef(ReferenceableObject s) {
            if (s == null) return "null";
            return s.referenceUUID;
        }
        public string[] GetRefs_FromList<T>(List<T> list) where T : ReferenceableObject {
            if (list == null) return new string[0];
            return GetRefs_FromArray(list.ToArray());
        }
        public string[] GetRefs_FromArray<T>(T[] arr) where T : ReferenceableObject {
            if (arr == null) return new string[0];
            string[] asArr = new string[arr.Length];
            for (int i = 0; i < asArr.Length; i++)
                asArr[i] = GetRef(arr[i]);
            return asArr;
        }

        public ReferenceableObject LoadRef(string id) {
            // The "null" text written by GetRef maps back to a null reference here, so an empty
            // slot survives a save and load.
            if (id == "null") return null;
            SaveableReferencesList srs = SaveableReferencesList.Get();
            for (int i = 0; i < srs.allData.Length; i++) {
                if (srs.allData[i] == null) continue;
                if (srs.allData[i].referenceUUID == id) return srs.allData[i];
            }
            // If this one fixed id is not found, the lookup is retried with a second fixed id,
            // which either matches or ends at the error below.
            if (id == "ce7a08e05c6504562847e107fb742eb9")
                return LoadRef("8b19757f4634bb04f9b06310d7caed9d");
            Debug.LogError("could not find asset with uuid " + id);
            return null;
        }

        public List<T> LoadRefs_ToList<T>(string[] ids) where T : ScriptableObject {
            if (ids == null) return null;
            List<T> list = new List<T>();
            for (int i = 0; i < ids.Length; i++)
                list.Add(LoadRef(ids[i]) as T);
            return list;
        }

        public T[] LoadRefs_ToArray<T>(string[] ids) where T : ScriptableObject {
            if (ids == null) return null;
            return LoadRefs_ToList<T>(ids).ToArray();
        }

        public virtual void Load(SaveableClass dest = null) {

        }

        public virtual void Save(SaveableClass src = null) {

        }
    }
}
