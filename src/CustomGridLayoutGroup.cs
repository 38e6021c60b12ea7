/*
 * Positions the active RectTransform children by cycling through a table of anchored positions.
 * Each full cycle shifts the next group by groupOffset, and totalOffset moves everything.
 * repeatEight works only with exactly eight positions; customList uses a table of any length.
 * UpdateGrid runs when called, or every 0.1 seconds while autoUpdateForDebug is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomGridLayoutGroup : MonoBehaviour
{
    public enum GridMode
    {
        repeatEight,
        customList,
    }
    public Vector2 totalOffset;
    public Vector2[] positions;
    public Vector2 groupOffset;
    public bool autoUpdateForDebug;

    public GridMode gridMode = GridMode.repeatEight;

    private float lastUpdate;

    public void UpdateGrid()
    {
        if(positions == null || positions.Length == 0)
        {
            return;
        }

        List<RectTransform> children = new List<RectTransform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i) as RectTransform;
            // Inactive children are skipped so they don't take up a slot.
            if (child.gameObject.activeInHierarchy)
                children.Add(child);
        }

        if(gridMode == GridMode.repeatEight)
        {
            if (positions.Length != 8)
                return;
            for (int i = 0; i < children.Count; i++)
            {
                // Child 10 is in group 1, slot 2: positions[2] + totalOffset + groupOffset.
                var c = i / 8;
                children[i].anchoredPosition = positions[i % 8] + totalOffset + (groupOffset * c);
            }
        }
        
        if (gridMode == GridMode.customList)
        {
            for (int i = 0; i < children.Count; i++)
            {
                var c = (i / positions.Length );
                children[i].anchoredPosition = positions[i % positions.Length] + totalOffset + (groupOffset * c);
            }
        }
    }

    void Update()
    {
        // Uses unscaled time so the refresh still runs while the game's timeScale is zero.
        if (autoUpdateForDebug && Time.unscaledTime > lastUpdate + 0.1f)
        {
            UpdateGrid();
            lastUpdate = Time.unscaledTime;
        }
    }
}
