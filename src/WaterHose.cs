/*
 * Lets the player refill a watering can at a hose. A first-button interaction with a can in hand
 * queues FillCan. FillCan runs a short cutscene that frames the hose, plays sound and particles,
 * pins the player to playerHook and fills the can, then hands back control and the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterHose : MonoBehaviour, IInteractable
{
	public float duration = 1.5f;
	public float particleDuration = 1.5f;
	public ParticleSystem sys;
	public Transform playerHook;
	public bool CanBeInteractedWith()
	{
		return true;
	}

	public void DetermineAction(PlayerInteraction i)
	{
		// Any other button or item leaves the interaction unchanged.
		if (i.btnPress == 0 && i.hotbarItem.ItemTagged(ItemTag.wateringCan))
		{
			i.completeAction += FillCan;
			i.animationTag = "fillingCan";
			i.SetDelay(.1f);
			i.SetEndDelay(0f);
			return;
		}
	}
	void FillCan(PlayerInteraction i)
	{
		StartCoroutine(FillCanRoutine(i));
	}

	public string[] FetchHeaders()
	{
		return new string[] { };
	}

	IEnumerator FillCanRoutine(PlayerInteraction i)
	{
		GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
		CameraLerp.instance.ChangeTarget(transform, false);
		CameraLerp.instance.SwitchState("fillHose");
		CameraLerp.instance.InstantSnapToState();
		AudioManager.I().PlaySequence(AudioLibrary.Get().watercanFillSound);

		UI_HotBar.RefreshIfInstanced();
		FillParticles();
		Player.instance.navMeshAgent.isStopped = true;
		Player.instance.transform.position = playerHook.position;
		Player.instance.transform.rotation = playerHook.rotation;

		InventoryManager.I().FillCan(i.hotbarItem.template as WateringCanItem);
		// The game stays in the cutscene state for duration seconds before returning to normal.
		yield return new WaitForSeconds(duration);
		GameManager.I().TransitionState(GameManager.GameState.normal, 0);

		CameraLerp.instance.DefaultState();
		CameraLerp.instance.ChangeTargetToPlayer();
		CameraLerp.instance.InstantSnapToState();
	}

	void FillParticles()
	{
		// Duration is set before Play, since Unity accepts a new main duration only while the
		// system is stopped.
		var m = sys.main;
		m.duration = particleDuration;
		sys.Play();
	}
}
