using UnityEngine;

using Rando=UnityEngine.Random;

// represents another item in UI, but when get, Getter is served actual said item
public class ProxyItem : CollectableItem
{
    /// <summary>
    /// Each get serves a uniformly random entry, so the array must not be empty.
    /// </summary>
    public CollectableItem[] proxyFor;

    internal CollectableItem GetItem ()
    {
        return proxyFor [ Rando.Range (0, proxyFor.Length) ];  
    }
}
