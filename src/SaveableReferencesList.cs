/*
 * Registry of ReferenceableObject assets used to turn a stored UUID back into its asset.
 */
using UnityEngine;

public class SaveableReferencesList : ScriptableObject
{
    public ReferenceableObject[] allData;
    public string[] allData_guids;

    public static SaveableReferencesList Get()
    {
        return DataManager.I().SaveRefs();
    }

    /// <summary>
    /// Scans allData in order and returns the first exact referenceUUID match. If there is no
    /// match, it logs the UUID and returns null.
    /// </summary>
    public ReferenceableObject GetObjectByUUID(string uuid)
    {
        for (int i = 0; i < allData.Length; i++)
        {
            if(allData[i].referenceUUID == uuid)
            {
                return allData[i];
            }
        }

        Debug.Log("couldn't find asset with uuid: " + uuid);

        return null;
    }
}
