/*
 * Keeps one persistent holder for the save table of contents. I() creates it on first use, and
 * New() or LoadFromJSON fills it. The loaded flag marks a successful fill. Get() returns the
 * cached value once loaded; otherwise it asks OobSave.OobletsTOC.LoadIfNull for it, but only when
 * a service manager and a current user exist. Loaded() lets callers check the state without
 * creating the holder.
 */
using System;
using UnityEngine;

public class OobletsTOCHolder : MonoBehaviour
{
    public static OobletsTOCHolder instance;
    [NonSerialized]
    public OobSave.OobletsTOC toc;
    public bool loaded;

    public static OobletsTOCHolder I()
    {
        if (instance == null)
        {
            instance = new GameObject("OobletsTOCHolder").AddComponent<OobletsTOCHolder>();
            instance.SingletonBehaviour();
        }
        return instance;
    }

    public OobSave.OobletsTOC Get()
    {
        // loaded and toc are expected to agree, and these two checks only log when they don't.
        if (loaded && toc == null)
        {
            Debug.LogError("where did the toc go?");
        }

        if ((!loaded) && toc != null)
        {
            Debug.LogError("where did the toc come from?");
        }

        if (loaded)
        {
            return toc;
        }
        if (ServiceManager.Manager == null)
        {
            return null;
        }
        if (ServiceManager.Manager.GetCurrentUser() == null)
        {
            return toc;
        }

        // The callback is empty, so Get returns whatever toc holds right after this call.
        OobSave.OobletsTOC.LoadIfNull(()=>{ });
        return toc;
    }




    void SingletonBehaviour()
    {
        Debug.Log("who made me");
        DontDestroyOnLoad(gameObject);
        // A second holder destroys itself, so only one survives across scene loads.
        if (FindObjectsOfType<OobletsTOCHolder>().Length!=1)
        {
            Destroy(gameObject);
        }
    }

    public void New()
    {
        toc = new OobSave.OobletsTOC();
        loaded = true;
    }
    
    public static void LoadFromJSON(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            I().toc = null;
            I().loaded = false;
            Debug.LogError("toc is null");
            return;
        }
        try
        {
            I().toc = JsonUtility.FromJson<OobSave.OobletsTOC>(json);
            I().loaded = true;
            Debug.Log("<color=yellow>successfully loaded toc</color>");
        }
        catch (Exception e)
        {
            // A parse exception clears both toc and loaded, keeping them in agreement for Get.
            I().toc = null;
            I().loaded = false;
            DebugGUI.OobletsException("TOC json was invalid", e);
        }
    }

    internal static bool Loaded()
    {
        if (instance == null)
        {
            return false;
        }
        return instance.loaded;
    }
}
