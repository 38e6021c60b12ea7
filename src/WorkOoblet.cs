/*
 * Runs a working ooblet's navigation and presentation from the current job in its stats. Update
 * acts only in the moving state. On the first moving frame it disables the job furniture's
 * NavMeshObstacle. After that, each frame it cancels the job if the path is incomplete, marks it
 * "at" within 0.25 units of the job position, or issues the move again when there is no path or
 * the path ended short. Refresh picks the idle animation, looping particle effect and facing for
 * the job's state and type. JobPosition chooses the standing spot for both the distance check and
 * GoToJob.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;

public class WorkOoblet : OobletBehaviour
{
    Transform debugCube;
    Material debugMaterial;
    bool turnedOffObstacle;

    public GameObject currentEffect_spawned;
    public GameObject currentEffect_prefab;
    
    Vector3 jobLoc;

    /// <summary>
    /// Clears any leftover path and applies the worker agent settings before the first Update.
    /// </summary>
    private void Awake()
    {
        if (OC().NavAgent().hasPath)
        {
            OC().NavAgent().ResetPath();
        }

        NumberLibrary.Get().navAgentProps_workerOoblet.Apply(OC().NavAgent());
    }

    /// <summary>
    /// These are written on each moving frame so the last decisions show in the inspector.
    /// </summary>
    public bool reachedDist;
    public bool hasPath;
    public bool reachedPath;
    public bool cantReach;
    void Debuggy()
    {
    }

    void Update()
    {
        // Nothing is decided while a path is being computed, because hasPath and pathStatus are
        // not settled yet.
        if (OC().NavAgent().pathPending)
            return;

        if (PlayerOoblet.OobletJob.IsNull(OC().stats.job))
            return;

        Debuggy();
        PlayerOoblet.OobletJobState jobState = OC().stats.job.jobState;

        if (jobState == PlayerOoblet.OobletJobState.moving)
        {
            UpdateState_Moving();
        }
        else
        {
            // Reset outside the moving state so the next move disables the obstacle again.
            turnedOffObstacle = false;
        }
    }

    public void RandAudio() => AudioManager.I().PlaySequence3D(AudioLibrary.Get().oobletProcessing[Random.Range(0, AudioLibrary.Get().oobletProcessing.Length)], transform.position);

    public void Refresh()
    {
        if (Job() != null)
        {
            PlayerOoblet.OobletJobState jobState = Job().jobState;
            if (jobState == PlayerOoblet.OobletJobState.doing)
            {
                OobletJobType jobType = Job().jobType;
                // Wander and process_wait use standard idle 1. Process uses the processing idle
                // plus a random processing sound. Every other job type dances with dance idle 3.
                switch (jobType)
                {
                    case OobletJobType.wander:
                    case OobletJobType.process_wait:
                        OC().OverrideIdle(OobletLibrary.Get().standardIdles[1], 1);
                        break;
                    case OobletJobType.process:
                        OC().OverrideIdle(OobletLibrary.Get().processingIdle, 1);
                        RandAudio();
                        break;
                    default:
                        OC().OverrideIdle(OobletLibrary.Get().danceIdles[3], 1);
                        break;
                }

                PlayParticleEffect(GetParticleEffect(Job().jobType));

                LookAtJob(Job().jobType);
            }
            else
            {
                PlayParticleEffect(null);
                OC().OverrideIdle(OobletLibrary.Get().standardIdles[0], 1);
            }
        }
    }

    GameObject GetParticleEffect(OobletJobType jobType)
    {
        switch(jobType)
        {
            case OobletJobType.water:
                return GraphicsLibrary.Get().work_waterLoop;
            case OobletJobType.till:
            case OobletJobType.fill:
                return GraphicsLibrary.Get().work_dirtLoop;
        }

        return null;
    }

    void PlayParticleEffect(GameObject effect)
    {
        // The same prefab keeps its running instance. A different prefab retires the old instance
        // through NewAutoDestroy.Particles before spawning, and null only stops it.
        if(currentEffect_prefab == effect)
        {
            return;
        }

        if(currentEffect_spawned != null)
        {
            NewAutoDestroy.Particles(currentEffect_spawned);
            currentEffect_spawned = null;
        }

        currentEffect_prefab = null;
        if (effect == null)
        {
            return;
        }

        currentEffect_prefab = effect;
        // The prefab's own position acts as an offset from the job tile.
        currentEffect_spawned = Instantiate(effect, Job().jobLocation_tile.position + effect.transform.position, Quaternion.identity);
    }

    void LookAtJob(OobletJobType jobType)
    {
        // Processing faces the coop, wander and process_wait keep their facing, and all other
        // types face the tile.
        switch(jobType)
        {
            case OobletJobType.process:
                transform.LookAt(Stats().MyCoop().position);
                break;
            case OobletJobType.wander:
            case OobletJobType.process_wait:
                break;
            default:
                transform.LookAt(Job().jobLocation_tile.position);
                break;
        }
    }

    void UpdateState_Moving()
    {
        // This runs once per move, because while the obstacle is on, the job's furniture blocks
        // the agent from reaching it.
        if(!turnedOffObstacle)
        {
            turnedOffObstacle = true;
            TurnOffObstacle();
        }

        reachedDist = ReachedDist(JobPosition());
        hasPath = OC().NavAgent().hasPath;
        reachedPath = hasPath && OC().ReachedTarget();

        // Any incomplete status cancels the job and clears the path.
        cantReach = (OC().NavAgent().pathStatus != UnityEngine.AI.NavMeshPathStatus.PathComplete);
        if (cantReach)
        {
            OC().stats.job.jobState = PlayerOoblet.OobletJobState.cancel;
            OC().NavAgent().ResetPath();
            return;
        }

        if (reachedDist)
        {
            OC().stats.job.jobState = PlayerOoblet.OobletJobState.at;
        }
        else if(!hasPath || (reachedPath && !reachedDist))
        {
            GoToJob(Color.red);
        }
    }

    void TurnOffObstacle()
    {
        if(Job() != null)
        {
            if (Job().jobLocation_tile != null)
            {
                var data = Job().jobLocation_tile.FurnitureData();
                if (data != null)
                {
                    if (data.renderedObject != null)
                    {
                        var oobo = data.renderedObject.GetComponent<UnityEngine.AI.NavMeshObstacle>();
                        if (oobo != null)
                        {
                            oobo.enabled = false;
                        }
                    }
                }
            }
        }
    }

    PlayerOoblet.OobletJob Job() => OC().stats.job;

    /// <summary>
    /// Marks arrival and stops the agent. For goToCoop it also starts PopIntoCoop, which waits one
    /// frame.
    /// </summary>
    void JobReached()
    {
        OC().stats.job.jobState = PlayerOoblet.OobletJobState.at;

        OC().NavAgent().ResetPath();

        if (OC().stats.job.jobType == OobletJobType.goToCoop)
        {
            StartCoroutine(PopIntoCoop());
        }
    }

    Vector3 JobPosition()
    {
        OobletJobType jobType = OC().stats.job.jobType;
        if (jobType == OobletJobType.goToCoop)
            return OC().stats.job.jobLocation_tile.FurnitureData().interactor.transform.Find("entrance").position;

        // -1 means no corner has been picked yet. The choice is stored on the job, so the spot
        // stays the same across frames.
        OC().stats.job.offsetHelper = OC().stats.job.offsetHelper == -1 ? Random.Range(0, 4) : OC().stats.job.offsetHelper;
        Vector3 offset = new Vector3(0.35f, 0, 0.35f);
        float rotY = 90 * OC().stats.job.offsetHelper;

        // Rotating (0.35, 0, 0.35) in 90 degree steps gives four diagonal corners. Helper 1 gives
        // (0.35, 0, -0.35), and helper 2 gives (-0.35, 0, -0.35).
        offset = Quaternion.Euler(0, rotY, 0) * offset;

        switch (jobType)
        {
            case OobletJobType.wander:
            case OobletJobType.dance:
            case OobletJobType.process_wait:
                offset = Vector3.zero;
                break;
        }

        // Processing stands midway between the tile and the coop and ignores the corner offset.
        if (jobType == OobletJobType.process)
        {
            return Vector3.Lerp(OC().stats.job.jobLocation_tile.position, OC().stats.MyCoop().position, 0.5f);
        }

        return OC().stats.job.jobLocation_tile.position + offset;
    }

    bool ReachedDist(Vector3 pos)
    {
        // This is a full 3D distance, so a height difference above 0.25 also counts as not
        // reached.
        return Vector3.Distance(pos, transform.position) <= 0.25f;
    }

    public void GoToJob(Color col)
    {
        OC().GoHere(JobPosition(), true);
    }

    IEnumerator PopIntoCoop()
    {
        yield return null;
    }
}
