/*
 * Static helpers that snap a world position to the placement grid for an item whose footprint is x
 * by z, with y left unchanged. Odd rot values swap the two axes, and each axis gets an extra
 * quarter-unit offset depending on whether its size is odd or even.
 */
using UnityEngine;

public class NewPlaceItemSnapper : MonoBehaviour
{
    public static Vector3 SnappedPos(Vector3 src, bool halfTiles, int x, int z, int rot)
    {
        int tempx = (rot % 2 == 0) ? x : z;
        int tempz = (rot % 2 == 0) ? z : x;

        // For half tiles an even size gets +0.25 and an odd size none; for full tiles this is
        // reversed. For example, half tiles with x=2 add 0.25 on x.
        bool tx = (tempx % 2 != 0);
        bool tz = (tempz % 2 != 0);
        if (!halfTiles)
        {
            tx = !tx;
            tz = !tz;
        }

        if (halfTiles)
        {
            return SnapMeHaf(src) + new Vector3(tx ? 0 : 0.25f, 0, (tz) ? 0 : 0.25f);
        }
        else
        {
            return SnapMeFull(src) + new Vector3(tx ? 0 : 0.25f, 0, (tz) ? 0 : 0.25f);
        }
    }

    public static Vector3 SnapMeFull(Vector3 src)
    {
        return new Vector3(RoundedTo(src.x, 1), src.y, RoundedTo(src.z, 1));
    }

    public static Vector3 SnapMeHaf(Vector3 src)
    {
        Vector3 f = src;
        f = new Vector3(RoundedTo(f.x, 2), f.y, RoundedTo(f.z, 2));
        // After rounding to the nearest 0.5, adding 0.25 gives 1.3 → 1.5 → 1.75.
        f = f + new Vector3(.25f, 0, .25f);
        return f;
    }

    public static float RoundedTo(float src, float val)
    {
        // val is steps per unit: RoundedTo(1.3, 2) = Round(2.6) / 2 = 1.5.
        return (Mathf.Round(src * val)) / val;
    }
}
