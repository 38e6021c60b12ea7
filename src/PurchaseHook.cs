/*
 * Marks the spots where shop items are displayed for purchase. The static hooks array is rebuilt
 * by GetHooks at the start of Get, ResetAll and FinishAll, either from the whole scene or from one
 * group's children, and each call replaces the previous set. Get finds a hook by the number in its
 * name. FinishAll places the no-sell mesh on every hook left unoccupied, and ResetAll frees all
 * hooks and destroys every PurchaseableItem.
 */
using System;
using UnityEngine;

public class PurchaseHook : MonoBehaviour
{
    public bool occupied;
    public GameObject displayBoxIfApplicable;
    public static PurchaseHook[] hooks;

    public ShopInventory.PurchaseHookDat hookData;
    public Currency currency;
    public Mesh noSellMesh;

    public static PurchaseHook Get(PurchaseDisplayType displayType, int index, GameObject limitToGrp)
    {
        GetHooks(limitToGrp);
        for (int i = 0; i < hooks.Length; i++)
        {
            
            // Takes the segment after the first underscore and strips "hk", so a hook named
            // shelf_hk3 gives "3" and index 3. Every hook name needs an underscore, or indexing
            // [1] throws. A name whose remainder is not a number is skipped.
            string s = hooks[i].gameObject.name.Split("_"[0])[1].Replace("hk", "");
            
            int n = -1;
            bool isIndex = int.TryParse(s, out n);
            if(isIndex)
            {
                if (index == n)
                {
                    // The first hook with the matching number decides the result. If its display
                    // type differs, the search stops with a log message and returns null, even if
                    // a later hook would match both.
                    if (displayType == hooks[i].hookData.displayType)
                    {
                        return hooks[i];
                    }
                    else
                    {
                        Debug.Log("UHM PROBLEM!!");
                        return null;
                    }
                }
            }
            
            
        }

        return null;
    }

    public static void ResetAll()
    {
        GetHooks(null);
        for (int i = 0; i < hooks.Length; i++)
        {
            hooks[i].occupied = false;
        }
        var pis = FindObjectsOfType<PurchaseableItem>();
        foreach (var item in pis)
        {
            Destroy(item.gameObject);
        }
    }



    public static void FinishAll(GameObject limitToGrp)
    {
        GetHooks(limitToGrp);
        for (int i = 0; i < hooks.Length; i++)
        {
            if(!hooks[i].occupied)
            {
                hooks[i].RenderNoSell();
            }
            
        }
    }

    public static void GetHooks(GameObject limitToGrp)
    {
        // A null group searches the whole scene; otherwise only hooks under that group are kept.
        hooks = limitToGrp == null ? FindObjectsOfType<PurchaseHook>() : limitToGrp.GetComponentsInChildren<PurchaseHook>();
    }

    void RenderNoSell()
    {
        if(noSellMesh == null)
        {
            return;
        }
        GameObject mesh = HelperMonkey.MakeMesh(noSellMesh);
        mesh.transform.position = transform.position;
        mesh.transform.rotation = transform.rotation;
    }

    /// <summary>
    /// Removes the hook's own mesh components at startup, so the marker geometry is not drawn
    /// during play.
    /// </summary>
    private void Awake()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        MeshRenderer meshRend = GetComponent<MeshRenderer>();

        if (meshFilter != null)
        {
            Destroy(meshFilter);
        }

        if (meshRend != null)
        {
            Destroy(meshRend);
        }
    }

    public enum Currency
    {
        gummies,
        frunbunsToken,
        mimpinsToken,
        peaksnubsToken,
        mossproutsToken,
        gember,
        candies
    }
}
