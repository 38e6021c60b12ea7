/*
 * Spawns floating number labels above an ooblet. Each Go call creates an invisible world-space
 * hook above the controller's top point and a UI copy of hpPrefab that shows the amount in three
 * colours. Two coroutines run per label: one destroys the hook after testTime seconds, and the
 * other moves and scales the UI label onto the hook's screen position every frame, then destroys
 * the label once the hook is gone. As a result, testTime sets the lifetime of both objects. An
 * amount of zero spawns nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using TMPro;
using UnityEngine.Rendering;
using System;
using Random = UnityEngine.Random;

public class UI_OobletFloatingData : UI_Panel
{
    public static UI_OobletFloatingData instance;

    public RectTransform testBox;

    Camera cam;

    public Canvas canvas;

    List<Transform> inWorldHooks;
    public GameObject hpPrefab;
    public GameObject blobbyPrefab;

    public Color testColor;

    public float testTime;

    public float distance, time1, time2, scale, time3;

    public EaseType ease1, ease2;

    public float testMultiplier, testMultiplier1;

    /// <summary>
    /// colors is indexed up to 2: entry 0 is the text colour, entry 1 the text background colour
    /// and entry 2 the box colour.
    /// </summary>
    public void Go(OobletController mc, int amount, Color[] colors)
    {
        if (amount == 0)
        {
            return;
        }

        if (inWorldHooks == null)
        {
            inWorldHooks = new List<Transform>();
        }

        GameObject inWorldHook = MakeBlobby();

        // The blobby's mesh is hidden, so its transform only serves as a moving anchor for the UI
        // label.
        inWorldHook.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;

        // Sets the colour on the shared library material rather than on a per-hook instance.
        GraphicsLibrary.Get().reColourableMaterial.color = colors[0];

        inWorldHook.transform.position = mc.FindTop().position + Vector3.up * .2f;

        inWorldHooks.Add(inWorldHook.transform);

        RectTransform myBox = Instantiate(hpPrefab, hpPrefab.transform.parent).transform as RectTransform;





        var textBox = myBox.Find("text").GetComponent<TMP_Text>();

        textBox.text = amount.ToString();
        textBox.color = colors[0];

        var textBoxBG = myBox.Find("text_bg").GetComponent<TMP_Text>();
        textBoxBG.text = amount.ToString();
        textBoxBG.color = colors[1];



        myBox.Find("bg").GetComponent<UnityEngine.UI.Image>().color = colors[2];


        myBox.gameObject.SetActive(true);

        CanvasGroup b = myBox.GetComponent<CanvasGroup>();

        StartCoroutine(AnimatePooper(inWorldHook.transform, b));
        StartCoroutine(MapInWorldToUI(inWorldHook.transform.GetChild(0), myBox));
    }

    GameObject MakeBlobby()
    {
        // Wraps the blobby in a new empty parent and returns that parent. This is why Go reaches
        // the blobby through GetChild(0), and why destroying the parent also ends MapInWorldToUI.
        GameObject ret = Instantiate(blobbyPrefab);
        ret.transform.parent = new GameObject().transform;
        return ret.transform.parent.gameObject;
    }

    IEnumerator MapInWorldToUI(Transform inWorld, RectTransform uiInstance)
    {
        // The loop stops once the hook's child has been destroyed, which Unity reports as null.
        // Only then is the UI label removed.
        while (inWorld != null)
        {
            ShowThisOne(inWorld, uiInstance);
            yield return null;
        }

        Destroy(uiInstance.gameObject);
    }

    IEnumerator AnimatePooper(Transform pooper, CanvasGroup cg)
    {
        yield return new WaitForSeconds(testTime);

        Destroy(pooper.gameObject);
    }

    public void ShowThisOne(Transform t, RectTransform ui)
    {
        // Screen pixels are divided by the canvas scale factor to get canvas units. For example,
        // screen x 800 at scale factor 2 becomes 400.
        ui.anchoredPosition = ScreenPosition(t.position) / canvas.scaleFactor;
        // The label's size follows the hook child's local scale, multiplied by testMultiplier.
        ui.localScale = t.localScale * testMultiplier;
    }

    private Vector3 ScreenPosition(Vector3 worldPosition)
    {
        // Make sure we cache the Main Camera.
        if (!cam)
        {
            cam = Camera.main;
        }

        // If the camera couldn't be found, just return a default.
        if (!cam)
        {
            return new Vector3(0, 0, 0);
        }

        // Otherwise, just convert from world to screen (for UI) coordinates.
        return cam.WorldToScreenPoint(worldPosition);
    }
}
