/*
 * Maps a first key to an inner dictionary keyed by a second key. The hiding indexer creates an
 * empty inner dictionary on first read, while the two-key ContainsKey never adds entries.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!base.ContainsKey(key))
                base.Add(key, new Dictionary<T2, T3>());
            Dictionary<T2, T3> t;
            base.TryGetValue(key, out t);
            return t;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> t3;
        base.TryGetValue(key1, out t3);
        if (t3 == null)
            return false;
        return t3.ContainsKey(key2);
    }
}
