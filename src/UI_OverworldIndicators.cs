/*
 * Draws an on-screen marker for every overworld landing trigger and shows a "Land in …?" prompt
 * while any trigger is near. Triggers register through MeImHere, and each one gets the meters
 * entry at the same index. Update then places and scales those markers every frame. When a trigger
 * has been destroyed, the list is compacted on the same frame and the meters are resized and
 * re-spritted so that indices still line up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using System.Linq;

public class UI_OverworldIndicators : UI_Panel, IRecordInstance
{ 
    public static UI_OverworldIndicators instance;
    public UI_List meters;
    /// <summary>
    /// Kept parallel to meters.items: entry i drives meter i, so the two must be resized together.
    /// </summary>
    List<OverworldLandingTrigger> landingTriggers;
    public Vector3 worldOffset;
    public Vector3 screenOffset;
    public Canvas canvas;
    public float[] sizers;
    public float minSize;
    float size;
    bool landingShown;
    public CanvasGroup landingHUD;
    Camera cam;

    /// <summary>
    /// Called by each trigger to register itself; the meter at the new trigger's index takes its
    /// sprite from the trigger just added.
    /// </summary>
    public void MeImHere(OverworldLandingTrigger trig)
    {
        if(landingTriggers == null)
        {
            landingTriggers = new List<OverworldLandingTrigger>();
        }

        landingTriggers.Add(trig);
        meters.ResizeTo(landingTriggers.Count);

        // The newest trigger is always last, so only that meter's sprite is set here; earlier
        // meters keep theirs.
        meters.items[landingTriggers.Count - 1].transform.Find("sprite").GetComponent<Image>().sprite = trig.indicator;
        
        
    }

    Vector3 sp = Vector3.zero;

    private void Update()
    {
        if(landingTriggers == null)
        {
            return;
        }

        bool refresh = false;

        // Dead triggers are skipped rather than removed mid-loop; removal waits for RefreshList
        // after DoHud so indices stay valid during both passes.
        for (int i = 0; i < landingTriggers.Count; i++)
        {
            if (landingTriggers[i] == null)
            {
                refresh = true;
                continue;
            }
            IndicatorUpdate(meters.items[i].transform as RectTransform, landingTriggers[i]);
        }

        DoHud();

        if (refresh) RefreshList(); 
    }

    void DoHud()
    {
        // The first near trigger in list order decides the prompt's town name; the loop returns
        // before HideLanding is reached.
        for (int i = 0; i < landingTriggers.Count; i++)
        {
            if (landingTriggers[i] == null)
            {
                continue;
            }

            if (landingTriggers[i].near)
            {
                ShowLanding(SceneInfo.Get(landingTriggers[i].location).sceneVisualName);
                return;
            }
            
        }

        HideLanding();
    }

    void IndicatorUpdate(RectTransform meterRoot, OverworldLandingTrigger trig)
    {
        

        sp = ScreenPosition(trig.transform.position + worldOffset, true);


        meterRoot.anchoredPosition = sp + screenOffset;

        // sp is already clamped to 0..1920 and 0..1080, so an off-screen point sits on an edge,
        // fails the 10-unit margin and shrinks to zero. sp.z > 0 keeps points behind the camera
        // hidden.
        if(sp.z > 0 && sp.x > 10 && sp.x < 1920 - 10 && sp.y > 10 && sp.y < 1080-10)
        {
            // Scale falls off with depth: with sizers[0] = 20 and depth 10, size is 2, then
            // clamped to [minSize, maxSize].
            size = 1f / sp.z * sizers[0];
            size = Mathf.Clamp(size, minSize, maxSize);
        }
        else
        {
            size = 0;
        }

        if (trig.near)
        {
            size *= 1.5f;
        }

        // This eases toward the target and uses unscaled time, so markers still animate while
        // paused. At 60 fps each frame covers about 1/6 of the gap.
        meterRoot.transform.localScale = Vector3.Lerp(meterRoot.transform.localScale, Vector3.one * size, Time.unscaledDeltaTime * 10f);
    }

    void ShowLanding(string townName)
    {
        // landingShown makes show and hide act only on a change, so the 0.3 s fade is not
        // restarted every frame.
        if (landingShown)
        {
            return;
        }

        landingShown = true;
        landingHUD.ZKalphaTo(1f, 0.3f).start();
        SetText("text", landingHUD.transform, "Land in " + townName + "?");
    }

    void HideLanding()
    {
        if (!landingShown)
        {
            return;
        }

        landingShown = false;
        landingHUD.ZKalphaTo(0f, 0.3f).start();
    }

    public float maxSize = 10000000f;

    void RefreshList()
    {
        // Rebuilding the list shifts indices, so every sprite is reassigned, not only the last
        // one.
        landingTriggers = HelperMonkey.ClearNulls<OverworldLandingTrigger>(landingTriggers);
        meters.ResizeTo(landingTriggers.Count);
        for (int i = 0; i < landingTriggers.Count; i++)
        {
            meters.items[i].transform.Find("sprite").GetComponent<Image>().sprite = landingTriggers[i].indicator;
        }
    }
    public void RecordInstance()
    {
        instance = this;
    }

    private Vector3 ScreenPosition(Vector3 worldPosition, bool clamp)
    {
        if (!cam)
        {
            cam = Camera.main;
        }
        if (!cam)
        {
            return new Vector3(0f, 0f, 0f);
        }

        // Dividing by the canvas scale factor converts screen pixels into canvas units for
        // anchoredPosition.
        Vector3 sp = cam.WorldToScreenPoint(worldPosition) / canvas.scaleFactor;

        if (clamp)
        {
            sp.x = Mathf.Clamp(sp.x, 0f, 1920f);
            sp.y = Mathf.Clamp(sp.y, 0f, 1080f);
            return sp;
        }
        else
        {
            return sp;
        }
    }
}
