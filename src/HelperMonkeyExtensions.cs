/*
 * Each extension passes its receiver and arguments straight to the HelperMonkey static of the same
 * name and returns that result unchanged, so behaviour on null, empty or out-of-range input is
 * whatever HelperMonkey does. The last two are plain casts to RectTransform and call nothing.
 */
using System.Collections.Generic;
using UnityEngine;

// Extension-call forms of HelperMonkey's array, list and string helpers.
public static class HelperMonkeyExtensions
{
    public static T[] ResizeArray<T>(this T[] arr, int desiredLength)
    {
        return HelperMonkey.ResizeArray(arr, desiredLength);
    }

    public static List<T> ArrayToList<T>(this T[] array)
    {
        return HelperMonkey.ArrayToList(array);
    }

    public static void RandomizeList<T>(this List<T> list)
    {
        HelperMonkey.RandomizeList(list);
    }

    public static T[] RandomizeBuiltinArray<T>(this T[] arr, bool copyFirst)
    {
        return HelperMonkey.RandomizeBuiltinArray(arr, copyFirst);
    }

    public static List<T> ClearDuplicates<T>(this List<T> list)
    {
        return HelperMonkey.ClearDuplicates(list);
    }

    /// <summary>
    /// T is limited to UnityEngine.Object, so this form cannot be called on arrays of structs or
    /// plain C# classes.
    /// </summary>
    public static bool ArrayContains<T>(this T[] arr, T obj) where T : Object
    {
        return HelperMonkey.ArrayContains(arr, obj);
    }

    public static T[] NewPushToArray<T>(this T[] arr, T item)
    {
        return HelperMonkey.NewPushToArray(arr, item);
    }

    public static bool OutOfRange(this int i, int length)
    {
        return HelperMonkey.OutOfRange(i, length);
    }

    public static string DiscardRichText(this string src)
    {
        return HelperMonkey.DiscardRichText(src);
    }

    /// <summary>
    /// The explicit cast throws InvalidCastException when the transform is an ordinary Transform
    /// rather than a UI RectTransform.
    /// </summary>
    public static RectTransform AsRect(this Transform t)
    {
        return (RectTransform)t;
    }

    public static RectTransform GetRTransform(this Component c)
    {
        return (RectTransform)c.transform;
    }
}
