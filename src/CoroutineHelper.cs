/*
 * Runs an IEnumerator on its own temporary GameObject so that several routines can be started
 * together and polled until they finish. Init only creates the holder and stores the routine.
 * Nothing runs until Go, which InitArr can call for each helper at once. HandleRoutine waits for
 * the wrapped routine, sets done and destroys the GameObject. HelpersDone treats destroyed
 * helpers, which compare as null, as finished.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoroutineHelper : MonoBehaviour
{
    private IEnumerator HandleRoutine()
    {
        yield return base.StartCoroutine(this.routine);
        this.done = true;
        UnityEngine.Object.Destroy(base.gameObject);
        yield break;
    }

    public static bool HelpersDone(CoroutineHelper[] helpers)
    {
        for (int i = 0; i < helpers.Length; i++)
        {
            if (!(helpers[i] == null) && !helpers[i].done)
            {
                return false;
            }
        }
        return true;
    }

    public static CoroutineHelper Init(IEnumerator ro)
    {
        CoroutineHelper coroutineHelper = new GameObject("CoroutineHelper").AddComponent<CoroutineHelper>();
        coroutineHelper.routine = ro;
        return coroutineHelper;
    }

    public static CoroutineHelper[] InitArr(IEnumerator[] ro, bool andStartNow = false)
    {
        CoroutineHelper[] array = new CoroutineHelper[ro.Length];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = CoroutineHelper.Init(ro[i]);
            if (andStartNow)
            {
                array[i].Go();
            }
        }
        return array;
    }

    public void Go()
    {
        base.StartCoroutine(this.HandleRoutine());
    }

    public bool done;

    private IEnumerator routine;
}
