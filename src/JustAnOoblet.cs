/*
 * Spawns one ooblet from a template at this position and gives it a chosen idle animation,
 * optionally only on one day of a three-day cycle. Without navMesh, the spawned ooblet loses its
 * NavMeshAgent and is parented here at zero local position and rotation. With debug set, OnGUI
 * buttons can respawn it from the template, respawn it as a random starter, or swap its idle.
 */
using UnityEngine;
using System.Collections;

public class JustAnOoblet : MonoBehaviour
{

    public BattleTestHelper.OobletTemplateHelper oob;

    public bool navMesh = true;

    public bool debug;

    public int idleCollectionIndex;
    public int idleIndex = 2;

    public int day = -1;
    void Start()
    {
        // A day of -1 spawns on every day, and so does a missing GameManager. Otherwise the game
        // day mod 3 must equal day, so day 1 spawns on game day 7 (7 % 3 = 1) but not on day 8.
        if (GameManager.instance != null && day != -1)
        {
            if (GameManager.instance.day%3 != day)
            {
                return;
            }
        }
        Go();
    }

    GameObject sp;
    void Go()
    {
        OobletStats os = oob.GetStats(true);

        sp = os.oobletType.SpawnOoblet(os, transform.position, transform.rotation);

        // idleCollectionIndex 0 picks from the dance idles and any other value from the standard
        // idles, both at idleIndex.
        OobletAnimationGroup idle = (idleCollectionIndex == 0) ? OobletLibrary.Get().danceIdles[idleIndex] : OobletLibrary.Get().standardIdles[idleIndex];

        sp.GetComponent<OobletController>().OverrideIdle(idle, 2);
        NMA();
        if (!navMesh)
        {
            sp.transform.parent = transform;
            sp.transform.localPosition = Vector3.zero;
            sp.transform.localEulerAngles = Vector3.zero;
        }
    }
    IEnumerator SwitchIdle()
    {
        yield return new WaitForSeconds(20);
        sp.GetComponent<OobletController>().OverrideIdle(OobletLibrary.Get().danceIdles[4],2);
        yield return new WaitForSeconds(5);
        sp.GetComponent<OobletController>().OverrideIdle(OobletLibrary.Get().danceIdles[5],2);
        yield return new WaitForSeconds(5);
        sp.GetComponent<OobletController>().OverrideIdle(OobletLibrary.Get().danceIdles[6],2);
    }



    void CreateRandom()
    {
        OobletStats os = OobletLibrary.Get().GetRandomStarterMobletStats(true, false);
        os = os.RandomizeAccessories();
        os.level = Random.Range(0, 5);
        sp = os.oobletType.SpawnOoblet(os, transform.position, transform.rotation);

        NMA();
    }


    /// <summary>
    /// Acts only when navMesh is off, and an ooblet that has no NavMeshAgent is left as it is.
    /// </summary>
    void NMA()
    {
        if (!navMesh)
        {
            UnityEngine.AI.NavMeshAgent n = sp.GetComponent<UnityEngine.AI.NavMeshAgent>();
            if(n != null)
            {
                Destroy(n);
            }
        }
    }

    void OnGUI()
    {
        if (!debug)
        {
            return;
        }
        if (GUI.Button(new Rect(100, 100, 100, 30), "redo"))
        {
            Destroy(sp);
            Go();
        }
        if (GUI.Button(new Rect(100, 130, 100, 30), "randomize"))
        {
            Destroy(sp);
            CreateRandom();
        }
        if (GUI.Button(new Rect(100, 160, 100, 30), "randomize idle"))
        {
            sp.GetComponent<OobletController>().OverrideIdle(OobletLibrary.Get().danceIdles[Random.Range(0, OobletLibrary.Get().danceIdles.Length)],2);
        }
        if (GUI.Button(new Rect(100, 190, 100, 30), "standing idle"))
        {
            sp.GetComponent<OobletController>().OverrideIdle(OobletLibrary.Get().standardIdles[0],1);
        }
    }
}
