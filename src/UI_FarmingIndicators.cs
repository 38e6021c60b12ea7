/*
 * Shows two popups that track the player's left shoulder on screen: a "no water" notice and a
 * watering-can level meter. Each public call finds the shoulder bone and starts a routine. The
 * routine fades the popup's CanvasGroup in and starts AssetFollow to pin it to the bone. It then
 * waits, fades out and deactivates the popup. ScreenPosition turns the bone position, plus
 * worldOffset, into canvas units through the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class UI_FarmingIndicators : UI_Panel, IRecordInstance{
    public static UI_FarmingIndicators instance;
    public Vector3 worldOffset;
    public Vector3 screenOffset;
    public RectTransform noWater;
    public RectTransform waterLevelMeter;
    public UI_LinearMeter meter;

    Camera cam;
    public Canvas canvas;
    Vector3 sp = new Vector3();

    public void RecordInstance()
    {
        instance = this;
    }

    public void ShowWaterLevelOnWateringCan(int waterLevel, float duration, int oldWaterLevel, int maxCapacity)
    {
        Transform shoulder = GetShoulder();
        StartCoroutine(ShowWaterLevelRoutine(duration, shoulder, waterLevel, oldWaterLevel, maxCapacity));
    }

    public Transform GetShoulder()
    {
        // The bone path is fixed. If the player rig lacks it, Find returns null and AssetFollow
        // fails when it reads the position.
        return Player.instance.transform.Find("allPieces/Hips/Spine/Spine1/Spine2/LeftShoulder");
    }

    public void ShowNoWater(float duration = 1.5f)
    {
        StartCoroutine(ShowNoWaterRoutine(duration, GetShoulder()));
    }

    IEnumerator ShowNoWaterRoutine(float duration, Transform worldObject)
    {
        RectTransform asset = noWater;
        asset.gameObject.SetActive(true);
        CanvasGroup cg = asset.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        cg.ZKalphaTo(1, 0.3f).start();
        // The follower runs one second past the visible time so the popup keeps tracking during
        // the 0.3s fade-out and 0.4s wait. With duration 1.5 it follows for 2.5s, and the popup is
        // shown for about 2.2s.
        StartCoroutine(AssetFollow(asset, duration + 1, worldObject));

        yield return new WaitForSeconds(duration);
        cg.ZKalphaTo(0, 0.3f).start();
        yield return new WaitForSeconds(0.4f);
        asset.gameObject.SetActive(false);
    }

    IEnumerator ShowWaterLevelRoutine(float duration, Transform worldObject, int level, int oldLevel, int maxCapacity)
    {
        RectTransform asset = waterLevelMeter;
        asset.gameObject.SetActive(true);
        CanvasGroup cg = asset.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        cg.ZKalphaTo(1, 0.3f).start();
        StartCoroutine(AssetFollow(asset, duration + 1, worldObject));

        // The meter is filled only after the 0.3s fade-in. HardSet places it at the old level
        // before SetValues applies the new one, so the change starts from the previous amount.
        yield return new WaitForSeconds(0.3f);
        meter.HardSet(oldLevel, maxCapacity);
        meter.SetValues(level, maxCapacity);

        // The 0.3s already waited is subtracted, so the meter stays fully visible for about
        // duration seconds in total.
        yield return new WaitForSeconds(duration - 0.3f);
        cg.ZKalphaTo(0, 0.3f).start();
        yield return new WaitForSeconds(0.4f);
        asset.gameObject.SetActive(false);
    }

    IEnumerator AssetFollow(RectTransform asset, float duration, Transform worldObject)
    {
        float startTime = Time.time;
        while(Time.time <= startTime + duration)
        {
            // The yield comes before the move, so the first position update happens on the frame
            // after the popup is activated.
            yield return null;
            asset.anchoredPosition = (Vector2) (ScreenPosition(worldObject.position, true) + screenOffset);
        }
    }

    Vector3 ScreenPosition(Vector3 worldPosition, bool clamp)
    {
        if (!cam)
        {
            cam = Camera.main;
        }
        // If there is still no main camera, every position falls back to the origin.
        if (!cam)
        {
            return new Vector3(0, 0, 0);
        }
        // Dividing by the canvas scale factor turns pixels into canvas units. For example, pixel
        // (1000, 600) at scale 2 becomes (500, 300).
        Vector3 position = cam.WorldToScreenPoint(worldPosition + worldOffset) / canvas.scaleFactor;
        if (clamp)
        {
            // The result is clamped to 0–1920 by 0–1080 canvas units so the popup cannot leave
            // that area even when the bone is off screen.
            position.x = Mathf.Clamp(position.x, 0f, 1920f);
            position.y = Mathf.Clamp(position.y, 0f, 1080f);
            return position;
        }
        return position;
    }
}
