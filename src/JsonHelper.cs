/*
 * Wraps arrays in a serializable holder so Unity's JsonUtility, which cannot take a bare top-level
 * array, reads and writes them as an object whose Items field holds the elements.
 */
using System;
using UnityEngine;
 
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }
 
    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        // This overload always pretty-prints the output.
        return UnityEngine.JsonUtility.ToJson(wrapper, true);
    }
 
    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
    }
 
    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
