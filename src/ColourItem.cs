/*
 * Collectable item that carries a single integer colour.
 */
using UnityEngine;

public class ColourItem : CollectableItem
{
    public int colour;
}
