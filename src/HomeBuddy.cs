/*
 * Drives a farm or coop ooblet through a small state machine and lets the player talk to it or pet
 * it. Init must run before Update does anything; it picks the herd by scene, adds an Interactable
 * pointing back here, and counts instances. While wandering, Target picks a point inside the
 * herd's radii (needTarget to goingToTarget), TottleOverThere steers there, and ReachedTarget
 * animates and picks the next state. Dialog and petting set paused, which halts Update, and
 * playerGoofedMe makes it flee from the player.
 */
using System;
using System.Collections;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.AI;

/// this oobletBehaviour is for those oobs who live in the pesky farm and 
/// like to wander around the yard
public class HomeBuddy : OobletBehaviour, IInteractable
{
	/// <summary>
	/// Its triggerRadii bound every wander point.
	/// </summary>
	public OobletHerdData srcHerd;
	public enum oobstate
	{
		needTarget,
		goingToTarget,
		playerGoofedMe,
		paused,
		goIntoCoop,
		goingToCoop
	}

	private float wanderTicker;

	private Transform wanderTarget;

	public HomeBuddy.oobstate state;

	private bool didInit;

	private NavMeshHit hit;

	private bool blocked;

	/// <summary>
	/// Static count shared by all instances, raised once per Init.
	/// </summary>
	public static int homeBuddiesInScene;

	public void Init()
	{
		state = HomeBuddy.oobstate.needTarget;
		// Any scene other than playerFarm uses the coop herd.
		srcHerd = ((GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm) ? OobletLibrary.Get().homebuddyHerd : OobletLibrary.Get().coopHerd);
		Interactable interactable = gameObject.AddComponent<Interactable>();
		interactable.interactor = this;
		HomeBuddy.homeBuddiesInScene++;
		didInit = true;
	}

	private void Wander()
	{
		if (Time.time > wanderTicker)
		{
			DelayNextTick(2f, 4f);
			Target();
		}
		// TottleOverThere moves only in goingToTarget or goingToCoop, so speed 3 applies only on
		// the way to the coop.
		TottleOverThere(wanderTarget, (state == HomeBuddy.oobstate.goingToTarget) ? 2f : 3f);
	}

	private void DelayNextTick(float a, float b)
	{
		// Sets the next Target call a random a to b seconds from now.
		wanderTicker = Time.time + UnityEngine.Random.Range(a, b);
	}

	public string[] FetchHeaders()
	{
		return new string[0];
	}

	/// <summary>
	/// Button 0 opens the dialog and button 1 pets; any other value attaches nothing.
	/// </summary>
	public void DetermineAction(PlayerInteraction i)
	{
		if (i.btnPress == 0)
		{
			i.completeAction += this.OpenDialog;
		}
		if (i.btnPress == 1)
		{
			i.completeAction += PetOoblet;
		}
	}

	private void FeedTreebie(PlayerInteraction i)
	{
		string s = "this system is removed";
		UIManager.I().GetPanel<UI_ErrorTip>().Init(s);
	}

	private void Awake()
	{
		OC().GetAnimator();
		OC().OverrideIdle(OobletLibrary.Get().standardIdles[0], 1f);
	}

	public void OpenDialog(PlayerInteraction i)
	{
		state = HomeBuddy.oobstate.paused;
		OpenDialog(OC());
	}

	/// <summary>
	/// Stops the agent, opens the dialog panel, then turns the ooblet to the scene's orientation
	/// over 0.5 s.
	/// </summary>
	public static void OpenDialog(OobletController ooblet)
	{
		ooblet.NavAgent().isStopped = true;
		ooblet.NavAgent().velocity = Vector3.zero;
		UIManager.I().GetPanel<UI_HomebuddyDialog>().Init(ooblet.GetComponent<OobletBehaviour>());
		Quaternion rotation = Quaternion.Euler(0f, SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).sceneOrientation, 0f);
		ooblet.transform.ZKrotationTo(rotation, 0.5f).setEaseType(EaseType.Linear).start();
	}

	public void PetOoblet(PlayerInteraction i)
	{
		StartCoroutine(PetOobletRoutine());
	}

	/// <summary>
	/// Stays paused through petting plus 2 more seconds, then asks for a new target.
	/// </summary>
	private IEnumerator PetOobletRoutine()
	{
		state = HomeBuddy.oobstate.paused;
		yield return StartCoroutine(OobletManager.I().PetOobletRoutine(OC()));
		yield return new WaitForSeconds(2f);
		state = HomeBuddy.oobstate.needTarget;
		yield break;
	}

	public bool CanBeInteractedWith()
	{
		return true;
	}

	private void Update()
	{
		if (!didInit)
		{
			return;
		}
		if (state == HomeBuddy.oobstate.paused)
		{
			return;
		}
		if (state == HomeBuddy.oobstate.playerGoofedMe)
		{
			PlayerGoofedMe();
		}
		else
		{
			Wander();
			CheckPlayer();
		}
	}

	private void PlayerGoofedMe()
	{
		Vector3 vector = base.transform.position - Player.instance.transform.position;
		Vector3 normalized = vector.normalized;
		// Flees straight away from the player at 3 units per second until more than 5 units away.
		OC().NavAgent().velocity = normalized * 2f * 1.5f;
		if (vector.magnitude > 5f)
		{
			state = HomeBuddy.oobstate.needTarget;
		}
	}

	private void CheckPlayer()
	{
		if (Player.instance == null)
		{
			return;
		}
		Vector3.Distance(Player.instance.transform.position, base.transform.position);
	}

	private void Target()
	{
		if (wanderTarget == null)
		{
			wanderTarget = new GameObject("oobletWanderTarget").transform;
		}
		if (state == HomeBuddy.oobstate.needTarget)
		{
			wanderTarget.position = HelperMonkey.GetRandomPositionInsideRadii(srcHerd.triggerRadii);
			state = HomeBuddy.oobstate.goingToTarget;
		}
		// Going to the coop keeps the last wander position; the target is not moved here.
		if (state == HomeBuddy.oobstate.goIntoCoop)
		{
			state = HomeBuddy.oobstate.goingToCoop;
		}
	}

	private void TottleOverThere(Transform target, float speed)
	{
		if (!OC().NavAgent().enabled)
		{
			return;
		}
		if (!OC().NavAgent().isOnNavMesh)
		{
			return;
		}
		if (state != HomeBuddy.oobstate.goingToTarget && state != HomeBuddy.oobstate.goingToCoop)
		{
			return;
		}
		OC().NavAgent().speed = speed;
		CheckBlocked(target);
		if (!blocked)
		{
			OC().NavAgent().ResetPath();
			// Offset times 10 with height dropped: beyond 0.1 m it moves at full speed; closer it
			// slows, and under 0.025 m it counts as arrived, e.g. 0.02 m gives 0.2, then 0.4 at
			// speed 2.
			Vector3 vector = (target.position - base.transform.position) * 10f;
			vector.y = 0f;
			float num = vector.magnitude;
			if (num > 1f)
			{
				vector = vector.normalized * speed;
			}
			else
			{
				if (num < 0.25f)
				{
					ReachedTarget();
				}
				vector *= speed;
			}
			OC().NavAgent().velocity = vector;
		}
		else
		{
			OC().NavAgent().SetDestination(target.position);
		}
	}

	/// <summary>
	/// After an arrival the state is needTarget or goIntoCoop, so the ooblet idles until the 1 to 6
	/// second tick lets Target run.
	/// </summary>
	private void ReachedTarget()
	{
		if (state == HomeBuddy.oobstate.goingToCoop)
		{
			return;
		}
		PlayAnAnimation();
		DelayNextTick(1f, 6f);
		if (this.Stats().status == OobletStats.Status.atWork)
		{
			state = HomeBuddy.oobstate.needTarget;
			return;
		}
		// Keeps wandering with a 90% chance by day and 20% at night, otherwise heads for the coop;
		// the oobcoop scene always keeps wandering.
		state = (HelperMonkey.PercentBasedChance((!GameManager.I().IsNight()) ? 90 : 20, 100f) ? HomeBuddy.oobstate.needTarget : HomeBuddy.oobstate.goIntoCoop);
		if (GameManager.I().WhatSceneAreWeIn() == SceneTag.oobcoop)
		{
			state = HomeBuddy.oobstate.needTarget;
		}
	}

	private void PlayAnAnimation()
	{
		OC().OverrideAnimation(OobletLibrary.Get().GetRandomClip(OC().RigType()), "Stubby_spin");
		OC().PlayOnceInitialized(1f);
	}

	private void CheckBlocked(Transform dest)
	{
		blocked = NavMesh.Raycast(base.transform.position, dest.position, out hit, -1);
	}
}
