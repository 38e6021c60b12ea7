/*
 * A persistent singleton hands out three library assets, loading each from Resources on first
 * request. Each accessor stamps the unscaled time of its call. Update drops any library not
 * requested for five seconds, so the next accessor call loads it again.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    private static DataManager instance;
    public DataLibrary dataLibrary;
    public AudioLibrary audioLibrary;
    public UILibrary uiLibrary;
    public SaveableReferencesList saveRefs;
    public ItemLibrary itemLibrary;
    [System.NonSerialized]
    float saveRefs_usedAt = 9999999f;
    [System.NonSerialized]
    float itemLibrary_usedAt = 999999f;
    [System.NonSerialized]
    float fullItemLibrary_usedAt = 999999f;
    public FullItemLibrary fullItemLibrary;

    /// <summary>
    /// Looks for an existing component first and creates a new GameObject only when none is found.
    /// </summary>
    public static DataManager I()
    {
        if (!instance)
        {
            instance = FindObjectOfType<DataManager>();
        }


        if (!instance) //still failed? make it, then
        {
            instance = new GameObject("DataManager").AddComponent<DataManager>();
        }
        return instance;
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // A second copy sees two managers at its Awake and destroys its own object, leaving the
        // first one.
        if (FindObjectsOfType<DataManager>().Length != 1)
        {
            Destroy(gameObject);
        }
    }

    public SaveableReferencesList SaveRefs()
    {
        saveRefs_usedAt = Time.unscaledTime;
        if (saveRefs == null)
        {
            saveRefs = Resources.Load("SaveableReferencesList") as SaveableReferencesList;
        }
        return saveRefs;
    }
    public ItemLibrary ItemLibrary()
    {
        itemLibrary_usedAt = Time.unscaledTime;
        if (itemLibrary == null)
        {
            itemLibrary = Resources.Load("ItemLibrary") as ItemLibrary;
        }
        return itemLibrary;
    }
    public FullItemLibrary FullItemLibrary()
    {
        fullItemLibrary_usedAt = Time.unscaledTime;
        if (fullItemLibrary == null)
        {
            fullItemLibrary = Resources.Load("FullItemLibrary") as FullItemLibrary;
        }
        return fullItemLibrary;
    }

    void Update()
    {
        if (Time.unscaledTime >= itemLibrary_usedAt + 5f)
        {
            itemLibrary = null;
        }
        if (Time.unscaledTime >= saveRefs_usedAt + 5f)
        {
            saveRefs = null;
        }
        if (Time.unscaledTime >= fullItemLibrary_usedAt + 5f)
        {
            fullItemLibrary = null;
        }
    }
}
