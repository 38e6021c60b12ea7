using Prime31.ZestKit;
using UnityEngine;

//when the player moves into a trigger, we switch scenes to another scene.
public class AreaTriggerToScene2 : MonoBehaviour
{
    /// <summary>
    /// Each radius is a sphere whose diameter is its x scale; a scale of 4 gives a trigger radius
    /// of 2.
    /// </summary>
    public Transform[] radii; //if the player arrives to a scene by triggering a radius, then this is all you need to get him in.

    [System.NonSerialized]
    public bool triggered; //really this is when the player is left in the trigger when they arrive at the scene. Move them away by walking into center of scene.

    Vector3 entrancePoint;

    public bool longFade; //like when you enter a door and the screen keeps moving before fading.

    public string message;    

    /// <summary>
    /// Only needed when playerArrivesInsideTrigger; without it a player spawned inside would leave
    /// straight away.
    /// </summary>
    bool playerHasBeenOutsideTrigger = false; //this make sure that if the player is inside the triggerbox when the scene loads in, the scene doesn't immediately load away.

    public bool playerArrivesInsideTrigger = true;

    public float distanceToTrigger = 5f;
    GameObject entrancePointGo;
    LineRenderer distanceShower;

    private void Start()
    {
        for (int i = 0; i < radii.Length; i++)
        {
            var r = radii[i].GetComponent<Renderer>();
            if(r != null) r.enabled = false;
        }
    }

    /// <summary>
    /// A scene switch happens only after the player has walked more than distanceToTrigger from the
    /// point where they entered the trigger.
    /// </summary>
    private void Update()
    {
        if (!playerHasBeenOutsideTrigger && playerArrivesInsideTrigger)
        {
            if (Player.instance != null)
            {
                if (!PlayerIsInsideTrigger()) playerHasBeenOutsideTrigger = true;
            }
        }

        if (!triggered)
        {
            if (PlayerIsInsideTrigger()) Trigger();
        }

        if (triggered)
        {
            if (!PlayerIsInsideTrigger()) UnTrigger();
        }
        if (triggered)
        {
            CheckDistanceFromEntrancePoint();
        }
    }

    void Trigger()
    {
        triggered = true;
        // Entry point for the distance check; it is re-recorded each time the player re-enters.
        entrancePoint = Player.instance.transform.position;
    }

    void ShowDistance()
    {
        if (triggered)
        {
            if (entrancePointGo == null)
            {
                entrancePointGo = HelperMonkey.MakeMesh_OldSwatch(DataLibrary.Get().sphere);
                distanceShower = new GameObject().AddComponent<LineRenderer>();
            }
            entrancePointGo.transform.position = entrancePoint;
            distanceShower.SetPositions(new Vector3[] { entrancePoint, Player.instance.transform.position });
        }
        else
        {
            if (entrancePointGo != null)
            {
                Destroy(entrancePointGo);
                Destroy(distanceShower);
            }
        }
    }

    void UnTrigger()
    {
        triggered = false;        

    }

    bool sceneIsChanging;
    void CheckDistanceFromEntrancePoint()
    {
        // Stops a second load being started on later frames.
        if (sceneIsChanging) return;
        if (Vector3.Distance(entrancePoint, Player.instance.transform.position) > distanceToTrigger)
        {
            if (playerArrivesInsideTrigger)
            {
                if (playerHasBeenOutsideTrigger)
                {
                    SwitchScene();
                }
            }
            else
            {
                SwitchScene();
            }
        }
    }

    public SceneTag leadsToScene;
    public int sceneEntrance;
    void SwitchScene()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        sceneIsChanging = true;
        // longFade holds the fade at 2 seconds instead of 0.4.
        GameManager.I().sceneTransition = new SceneTransition(leadsToScene, 0.4f, longFade? 2f:0.4f, SceneTransition.TravelMode.walk);
        GameManager.I().BeginLoadScene();
    }

    bool PlayerIsInsideTrigger()
    {
        if (Player.instance == null) return false;
        for (int i = 0; i < radii.Length; i++)
        {
            if (Vector3.Distance(radii[i].transform.position, Player.instance.transform.position) < radii[i].lossyScale.x * 0.5f) return true;
        }
        return false;
    }
}
