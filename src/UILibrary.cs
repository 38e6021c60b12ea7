/*
 * UIPanelTween stores timed tween steps for panels. UILibrary holds shared UI assets and resolves
 * panel prefabs and journal page cycling. Get loads the "UILibrary" resource into DataManager the
 * first time it is needed. A panel lookup goes from the panel name to a panelRefs entry, then to a
 * collection index. A collection slot that is empty is loaded from Resources at
 * UICollections/collectionN and cached. Holders are then matched on desc, and the prefab at the
 * requested index is returned.
 */
using Prime31;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static Prime31.ZestKit.EaseType;
using static UILibrary;
using static UnlockLibrary;

public class UIPanelTween : ScriptableObject
{
    [System.Serializable]
    public class Tween
    {
        public enum TweenType { translateY, scale, alpha, translateX, modalFade, rotateZ }
        public TweenType type;
        public float time;
        public float delay;
        public float value;
        public Prime31.ZestKit.EaseType easing;
        public string grpName;

        /// <summary>
        /// For example, a time of 0.3 and a delay of 0.1 give 0.4.
        /// </summary>
        public float TotalTime()
        {
            return this.time + this.delay;
        }
    }

    public Tween[] tweens;
}

public class UILibrary : ScriptableObject
{
    public enum GrumboirePage
    {
        inventory,
        main,
        friends,
        unused2,
        unused,
        ooblets,
        followBaby,
        badges,
        almanac,
        newOoblets,
    };

    [System.Serializable]
    public class UIPanelHolder
    {
        public string desc;
        public GameObject[] panelPrefabs;
    }

    [System.Serializable]
    public class UIPanelReference
    {
        public string panelName;
        public int collectionIndex;
    }

    public GameObject fadeInFadeOut;
    public GameObject uiCamera;
    public UIPanelTween emptyTween;
    public UIPanelTween slidingTween;
    public UIPanelTween slidingTween_R;
    public UIPanelTween[] slidingTweens;
    public Mesh arrowMesh;
    public LayerMask noLayers;
    public LayerMask uiLayer;
    public Sprite gummiesSprite;
    public Sprite recipesSprite;
    public Sprite blueprintsSprite;
    public Sprite stickiesSprite;
    public Color[] oobletAccessoryColorCodes;
    public int find;
    public NumberLibrary.ColourPairing[] alertColors;
    public UIPanelReference[] panelRefs;
    public GrumboirePage[] grumboirePages;
    public Shader blurShader;
    public UICollection[] collections;

    public static UILibrary Get()
    {
        if (DataManager.I().uiLibrary == null)
        {
            DataManager.I().uiLibrary = Resources.Load("UILibrary") as UILibrary;
        }
        return DataManager.I().uiLibrary;
    }

    /// <summary>
    /// Finds the page's position, steps by dir, and wraps. With 5 pages, index 0 and dir -1 give -1
    /// + 5 = 4, and index 4 and dir +1 give 5 % 5 = 0. If the page is absent, the start is -1, so
    /// dir +1 lands on the first page.
    /// </summary>
    public GrumboirePage GetNext(GrumboirePage from, int dir)
    {
        var i = -1;
        for (int j = 0; j < grumboirePages.Length; j++)
        {
            if (from == grumboirePages[j])
            {
                i = j;
                break;
            }
        }
        i = i + dir;
        // Only one length is added to a negative index, which covers steps of one page backwards.
        if (i < 0) i = i + grumboirePages.Length;

        i = i % grumboirePages.Length;
        return grumboirePages[i];
    }

    public GameObject GetPanelPrefabByType(System.Type type, int index)
    {                       
        // Type.ToString gives the full type name, including any namespace, so panelRefs and desc
        // entries must use that exact string.
        return GetPanelPrefabByType(type.ToString(), index);
    }

    public GameObject GetPanelPrefabByType(string panelName, int index)
    {
        var collectionIndex = GetPanelCollection(panelName);

        // The collections array works as a cache and must be long enough for every collectionIndex
        // used in panelRefs.
        if (this.collections[collectionIndex] == null) 
        {
            string path = "UICollections/collection" + collectionIndex.ToString();

            this.collections[collectionIndex] = Resources.Load(path) as UICollection;
        }
        var collection = this.collections[collectionIndex];

        for (int i = 0; i < collection.panels.Length; i++)
        {
            if (collection.panels[i].desc == panelName)
            {
                // The index picks one prefab among the holder's variants.
                return collection.panels[i].panelPrefabs[index];
            }
        }
        return null;
    }

    private int GetPanelCollection(string panelName)
    {
        for (int i = 0; i < panelRefs.Length; i++)
        {
            if (panelRefs[i].panelName == panelName)
            {
                return panelRefs[i].collectionIndex;
            }
        }
        // Returns -1 when no reference has this name.
        return -1;
    }
}
