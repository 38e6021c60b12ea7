/*
 * Asset grouping UI panel holders that UILibrary loads and searches by description.
 */
using Prime31;
using UnityEngine;
using static Prime31.ZestKit.EaseType;

public class UICollection : ScriptableObject
{
    public UILibrary.UIPanelHolder[] panels;
}
