/*
 * Moves a following ooblet, either steering it toward followTarget or letting it play beside an
 * NPC it follows. Init hands the baby to the followee's FetchTarget and records the followee if
 * its exact type is NPCController. Each Update, FollowingAnNPC switches wanderMode on while that
 * NPC stands still and off while it moves, and SetPropsOfNavMeshAgent swaps the agent settings to
 * match. Both steering methods set velocity directly when the nav-mesh line to the target is
 * clear, and fall back to pathfinding when it is not.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class FollowBaby : OobletBehaviour
{
	/// <summary>
	/// Spaces babies sideways in PosNextToNPC: index 0 sits 0.8 to the right, index 2 sits 1.8.
	/// </summary>
	public int myIndex = -1;

	public Transform followTarget;

	public bool doFollow;

	private bool wanderMode;

	private bool prioritySet;

	private NPCController followeeNPC;

	public void Init(bool follow, IFollowee followee)
	{
		SetPropsOfNavMeshAgent();
		followee.FetchTarget(this);
		// Exact type comparison, so a subclass of NPCController leaves followeeNPC null and no
		// NPC-driven wandering happens.
		if (followee.GetType() == typeof(NPCController))
		{
			this.followeeNPC = (followee as NPCController);
		}
		this.doFollow = follow;
		if (OC().NavAgent().isOnNavMesh)
		{
			OC().NavAgent().ResetPath();
		}
		SetPropsOfNavMeshAgent();
	}

	private void Start()
	{
		OC().GetAnimator();
		OC().OverrideIdle(OobletLibrary.Get().standardIdles[0], 1f);
	}

	private System.Collections.IEnumerator GoPlay(float wait)
	{
		yield return new WaitForSeconds(wait);
		wanderMode = true;
	}

	/// <summary>
	/// Must run after every change of wanderMode, otherwise the agent keeps the other mode's
	/// settings.
	/// </summary>
	public void SetPropsOfNavMeshAgent()
	{
		if (!wanderMode)
		{
			NumberLibrary.Get().navAgentProps_followBabyFollow.Apply(OC().NavAgent());
		}
		else
		{
			NumberLibrary.Get().navAgentProps_followBabyPlay.Apply(OC().NavAgent());
		}
	}

	/// <summary>
	/// Draws a debug row for each FollowBaby found in the scene.
	/// </summary>
	public static void Static_DebugGUI()
	{
		FollowBaby[] array = UnityEngine.Object.FindObjectsOfType<FollowBaby>();
		if (array == null || array.Length == 0)
		{
			GUILayout.Box("no instance of this class exists yet");
			return;
		}
		foreach (FollowBaby followBaby in array)
		{
			followBaby.Instance_DebugGUI();
		}
	}

	public void Instance_DebugGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Box(OC().stats.nickName);
		if (GUILayout.Button("run home"))
		{
			OobletManager.I().OobletGoToHomeLocation(OC().stats, OobletStats.Status.atHome);
		}
		if (GUILayout.Button("test earn"))
		{
			UIManager.I().GetPanel<UI_OobletEarnXP>().EarnXP(this.Stats(), 200);
		}
		GUILayout.Button("test level up");
		for (int i = 0; i < OobletLibrary.Get().clips.Length; i++)
		{
			if (GUILayout.Button("bounce " + i))
			{
				OC().Bounce(OobletLibrary.Get().clips[i]);
			}
		}
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Puts the baby at the followee's transform; a dead baby whose followee is not the player runs
	/// home instead of resuming the follow.
	/// </summary>
	public void ReturnedFromBattle(IFollowee belongedTo)
	{
		belongedTo.FetchTarget(this);
		MonoBehaviour monoBehaviour = belongedTo as MonoBehaviour;
		OC().Teleport(monoBehaviour.transform);
		if (this.Stats().dead && belongedTo != Player.instance)
		{
			OC().RunHome();
			return;
		}
		SetPropsOfNavMeshAgent();
		doFollow = true;
	}

	/// <summary>
	/// Props are reapplied only when wanderMode actually flips, not every frame.
	/// </summary>
	private void FollowingAnNPC()
	{
		if (!followeeNPC)
		{
			return;
		}
		if (followeeNPC.Moving_ForFollowBaby())
		{
			if (wanderMode)
			{
				wanderMode = !wanderMode;
				SetPropsOfNavMeshAgent();
			}
		}
		else if (!wanderMode)
		{
			wanderMode = !wanderMode;
			SetPropsOfNavMeshAgent();
		}
	}

	private void Update()
	{
		FollowingAnNPC();
		// While running home, steering is skipped so the home run is not overridden.
		if (OC().runningHome)
		{
			return;
		}
		// Avoidance is set once, on the first frame that gets past the running-home check.
		if (!prioritySet)
		{
			DataLibrary.SetAgentAvoidance(OC().NavAgent(), DataLibrary.AvoidanceLevel.ooblet);
			prioritySet = true;
		}
		if (!GetComponent<NavMeshAgent>().enabled)
		{
			return;
		}
		if (wanderMode)
		{
			FollowBabyWanderMode();
			return;
		}
		// Leaving wander mode resets the ticker to the far past so the next wander decision is
		// immediate, and destroys the wander target object.
		wanderTicker = -9999f;
		if (wanderTarget != null)
		{
			UnityEngine.Object.Destroy(wanderTarget.gameObject);
			wanderTarget = null;
		}
		if (doFollow)
		{
			TottleOverThere(followTarget);
		}
	}

	/// <summary>
	/// Time.time after which FollowBabyWanderMode may decide again.
	/// </summary>
	private float wanderTicker;

	private Transform wanderTarget;

	/// <summary>
	/// A decision is made only when the ticker has elapsed and the agent moves at 0.2 or slower:
	/// even odds of a new target with a 4 to 10 second wait, or an animation with a 4 second wait.
	/// </summary>
	private void FollowBabyWanderMode()
	{
		if (Time.time > wanderTicker && OC().NavAgent().velocity.magnitude <= 0.2f)
		{
			if (HelperMonkey.PercentBasedChance(50f, 100f))
			{
				wanderTicker = Time.time + UnityEngine.Random.Range(4f, 10f);
				wanderTarget = WanderTarget();
			}
			else
			{
				wanderTicker = Time.time + 4f;
				PlayAnAnimation();
			}
		}
		if (wanderTarget != null)
		{
			TottleOverThere_Play(wanderTarget);
		}
	}

	private void PlayAnAnimation()
	{
		// Between 0.1 and 0.2 the decision above still advances the ticker, but no animation
		// plays.
		if (OC().NavAgent().velocity.magnitude > 0.1f)
		{
			return;
		}
		OC().OverrideAnimation(OobletLibrary.Get().GetRandomClip(OC().RigType()), "Stubby_spin");
		OC().PlayOnceInitialized(1f);
	}

	private NavMeshHit hit;

	private bool blocked;

	/// <summary>
	/// Clear line: velocity is the offset times 10, clamped to 4, so 0.3 m away gives 3 and 1 m
	/// gives 10 clamped to 4. Blocked: the agent paths there.
	/// </summary>
	private void TottleOverThere_Play(Transform target)
	{
		if (!OC().NavAgent().isOnNavMesh)
		{
			return;
		}
		CheckBlocked(target);
		if (!blocked)
		{
			OC().NavAgent().ResetPath();
			Vector3 vector = (target.position - base.transform.position) * 10f;
			vector = HelperMonkey.ClampMagnitude(vector, 4f);
			OC().NavAgent().velocity = vector;
		}
		else
		{
			OC().NavAgent().SetDestination(target.position);
		}
	}

	/// <summary>
	/// Same scheme as the play version with a factor of 5 and bounds 0 and 7 passed to
	/// ClampMagnitude; 1 m away gives 5 before clamping.
	/// </summary>
	private void TottleOverThere(Transform target)
	{
		if (!OC().NavAgent().isOnNavMesh)
		{
			return;
		}
		CheckBlocked(target);
		if (!blocked)
		{
			OC().NavAgent().ResetPath();
			Vector3 vector = (target.position - base.transform.position) * 5f;
			vector = HelperMonkey.ClampMagnitude(vector, 0f, 7f);
			OC().NavAgent().velocity = vector;
		}
		else
		{
			OC().NavAgent().SetDestination(target.position);
		}
	}

	private void CheckBlocked(Transform dest)
	{
		// True when the straight line hits a nav-mesh edge; mask -1 covers all areas.
		blocked = NavMesh.Raycast(base.transform.position, dest.position, out hit, -1);
	}

	/// <summary>
	/// Reuses one lazily created GameObject, moved on each call.
	/// </summary>
	private Transform WanderTarget()
	{
		if (wanderTarget == null)
		{
			wanderTarget = new GameObject("oobletWanderTarget").transform;
		}
		wanderTarget.position = RandomPositionInRadii();
		return wanderTarget;
	}

	private Vector3 RandomPositionInRadii()
	{
		if (followeeNPC != null)
		{
			return PosNextToNPC(followeeNPC);
		}
		// With no NPC, the target is the baby's own spot, so it stays put.
		return base.transform.position;
	}

	public Vector3 PosNextToNPC(NPCController npc)
	{
		// Offset in world axes: right by 0.8 plus 0.5 per index, forward by a random value from -1
		// to 1.
		Vector3 a = Vector3.right * (0.8f + (float)this.myIndex * 0.5f);
		a += Vector3.forward * UnityEngine.Random.Range(-1f, 1f);
		return npc.transform.position + a;
	}

	private Transform[] radii;

	private float DistanceToTarget()
	{
		// Squared distance, so compare it against squared thresholds.
		return (base.transform.position - followTarget.position).sqrMagnitude;
	}

	private Vector3 GetPositionNearFollowTarget()
	{
		return followTarget.position;
	}
}
