/// <summary>
/// Delegate type for any method taking a CollectableItem and returning a bool.
/// </summary>
public delegate bool ItemFilterDelegate(CollectableItem itm);
