/*
 * Runs a looping splash-screen walk. On start it resets battle and tween settings, music and time
 * scale, then spawns a line of ooblets that follow markers parented to the player agent. Each
 * frame it pushes a target toward negative Z ahead of the agent, and the agent steers to it. When
 * the agent passes z = -100, the agent, the camera pivot, the target and each follower in fbs are
 * all shifted +100 on Z in the same frame, so the walk repeats in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Prime31.ZestKit;

public class SplashScreenController : MonoBehaviour
{
    public NavMeshAgent playerAgent;
    public List<FollowBaby> fbs;
    public Transform playerTarget;
    public float timeScale;

    private void Awake()
    {   
        // This is set in Awake so the flags are in place before Start runs.
        DeveloperSettings.Get().massDevToolsEnabled = false;
        DeveloperSettings.Get().clearsightEnabled = true;
    }

    void Start()
    {
        BattleHandler.currentlyInBattle = false;
        ZestKit.removeAllTweensOnLevelLoad = false;
        ZestKit.enableBabysitter = true;
        MusicManager.I().TransitionToThisMusic(AudioLibrary.Get().GetAmbienceFor("NewSplash").RandomMusicBecauseSceneChanged(), .5f, 1f);
        GameManager.I().SetDesiredTimeScale(timeScale);

        // Index 0 to 8 places each follower one more unit behind the player (see
        // InstanceFollowBabies). The second argument picks the species variation.
        fbs = new List<FollowBaby>();
        fbs.Add(InstanceFollowBabies(OobletSpecies.dooziedug, 0, 0));
        fbs.Add(InstanceFollowBabies(OobletSpecies.shrumbo, 0, 1));
        fbs.Add(InstanceFollowBabies(OobletSpecies.pantsabear, 0, 2));
        fbs.Add(InstanceFollowBabies(OobletSpecies.radlad, 0, 3));
        fbs.Add(InstanceFollowBabies(OobletSpecies.moogy, 0, 4));
        fbs.Add(InstanceFollowBabies(OobletSpecies.shrumbo, 1, 5));
        fbs.Add(InstanceFollowBabies(OobletSpecies.shrumbo, 2, 6));
        fbs.Add(InstanceFollowBabies(OobletSpecies.shrumbo, 4, 7));
        fbs.Add(InstanceFollowBabies(OobletSpecies.dumbirb, 0, 8));

        StartCoroutine(OpenSplashUI());
    }

    public IEnumerator OpenSplashUI()
    {
        bool startOfDemo = true;
        // This is a realtime wait, so the custom time scale set in Start does not stretch it. With
        // startOfDemo true, the wait is zero seconds rather than 1.5.
        yield return new WaitForSecondsRealtime(startOfDemo ? 0 : 1.5f);
        UI_AnimatedLogo ual = UIManager.I().GetPanel<UI_AnimatedLogo>();
    }

    /// <summary>
    /// The value is negative, so the target is pushed toward -Z, the direction that triggers the
    /// wrap at z &lt; -100.
    /// </summary>
    public float playerVelocity = -2;

    void Update()
    {
        // The target only advances while the agent is within 10 units of it, so it pauses until
        // the agent catches up. For example, at -2 it moves 2 units per second toward -Z.
        if (Vector3.Distance(playerTarget.position, playerAgent.transform.position) < 10f)
        {
            playerTarget.transform.position += Vector3.forward * playerVelocity * Time.deltaTime;
        }

        CalculatePlayerVelocity();

        // For example, an agent at z = -100.3 ends up at -0.3, and the camera, target and
        // followers move by the same 100, so their offsets are kept.
        if (playerAgent.transform.position.z < -100)
        {
            TeleportPlayer();
            TeleportCamera();
            TeleportFollowBabies();
        }
    }

    private void CalculatePlayerVelocity()
    {
        playerAgent.destination = playerTarget.position;
    }

    private void TeleportFollowBabies()
    {
        foreach (FollowBaby go in fbs)
        {
            // The 100 matches the shift applied to the player and camera. Followers move through
            // OobletController.Teleport rather than by setting the transform.
            Vector3 p = go.transform.position;
            p += Vector3.forward * 100;
            go.GetComponent<OobletController>().Teleport(p, go.transform.rotation, false);
        }
    }

    private void TeleportPlayer()
    {
        // Warp moves the NavMeshAgent's own position as well as the transform.
        Vector3 pos = playerAgent.transform.position;
        pos.z += 100;
        playerAgent.Warp(pos);
    }

    private void TeleportCamera()
    {
        // The pivot is looked up by name on every wrap, so a scene object named cameraPivot must
        // exist.
        GameObject cp = GameObject.Find("cameraPivot");


        Vector3 pos = cp.transform.position;
        pos.z += 100;
        cp.transform.position = pos;
        
        // The target moves here with the camera, so it keeps its offset from the warped agent.
        playerTarget.transform.position += Vector3.forward * 100;

    }

    /// <summary>
    /// Returns a flat XZ vector of length radius in a random direction. For example, radius 2 gives
    /// magnitude 2. If both random values are zero, the result is zero.
    /// </summary>
    private Vector3 GetRandomOffset(float radius)
    {
        Vector3 v = Vector3.zero;
        v.x = Random.Range(-1f, 1f);
        v.z = Random.Range(-1f, 1f);
        v = Vector3.Normalize(v);
        v *= radius;
        return v;
    }

    /// <summary>
    /// Creates a marker index units behind the player along its forward, spawns the species prefab
    /// there and makes it follow that marker. The marker is parented to the agent only after its
    /// position is set, so it keeps that offset as the player walks and warps.
    /// </summary>
    private FollowBaby InstanceFollowBabies(OobletSpecies species, int variation, int index)
    {
        OobletSpeciesData osd = OobletLibrary.Get().GetOobletType(species);

        GameObject prefab = osd.SafeRangeVariation(variation).Prefab();
        Transform offsetMarker;
        offsetMarker = new GameObject().transform;
        offsetMarker.transform.position = playerAgent.transform.position - playerAgent.transform.forward * index;
        GameObject instanced = Instantiate(prefab, offsetMarker.transform.position, offsetMarker.transform.rotation);

        FollowBaby fb = instanced.AddComponent<FollowBaby>();

        // Uses the first default stats entry for the species.
        instanced.GetComponent<OobletController>().stats = osd.defaultStats[0];

        offsetMarker.transform.parent = playerAgent.transform;
        NavMeshAgent agent = fb.gameObject.GetComponent<NavMeshAgent>();
        // With no braking and a starting velocity of 3.5 along its forward, the follower begins at
        // full speed instead of building up from rest at acceleration 1.
        agent.autoBraking = false;
        agent.speed = 3.5f;
        agent.acceleration = 1;

        agent.velocity = fb.transform.forward * 3.5f;
        fb.followTarget = offsetMarker;
        fb.doFollow = true;

        return fb;
    }
}
