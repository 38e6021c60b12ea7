/*
 * Floats a marker sprite above an NPC's head while its controller is beckoning, restyling it per
 * beckon type and facing the main camera. Init must run first to supply target, status, controller
 * and cached renderer; LateUpdate then follows the target, hides the sprite outside the normal
 * game state, and destroys the marker once the target is gone or the beckon is none.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DailyoIndicator : MonoBehaviour
{
	public void Init(Transform targ, NPCName whom, NPCController _controller)
	{
		this.controller = _controller;
		this.npc = NPCStatus.Get(whom);
		this.target = targ;
		// The videon NPC gets a taller offset of 1.1 units above the target; everyone else gets
		// 0.7.
		this.distanceFromHead = ((whom == NPCName.videon) ? 1.1f : 0.7f);
		this.sr = base.GetComponentInChildren<SpriteRenderer>();
		this.anim = this.sr.GetComponent<SinScaleAnimate>();
	}

	private void BeckonChanged(NPCController.BeckonType to)
	{
		if (this.lastType == to)
		{
			return;
		}
		this.lastType = to;
		// Only dailyo and new_questUpdate change the look; any other type just records lastType
		// and keeps the previous styling.
		if (to != NPCController.BeckonType.dailyo)
		{
			if (to == NPCController.BeckonType.new_questUpdate)
			{
				this.sr.color = HelperMonkey.HexToColor(16739584U);
				this.anim.ySpeed = 6f;
				this.anim.offset = 0.35f;
				this.anim.multiplier = 0.05f;
				return;
			}
		}
		else
		{
			this.sr.color = Color.white;
			this.anim.offset = 0.2f;
			this.anim.multiplier = 0f;
		}
	}

	private void LateUpdate()
	{
		if (this.target == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (this.npc == null || this.controller == null)
		{
			return;
		}
		if (this.controller.beckon == NPCController.BeckonType.none)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		if (this.controller.beckon != this.lastType)
		{
			this.BeckonChanged(this.controller.beckon);
		}
		base.transform.position = this.target.transform.position + Vector3.up * this.distanceFromHead;
		base.transform.LookAt(Camera.main.transform);
		if (!GameManager.I().InNormalState())
		{
			this.sprite.SetActive(false);
			return;
		}
		this.sprite.SetActive(true);
	}

	public Transform target;

	private NPCController controller;

	private NPCStatus npc;

	public GameObject sprite;

	private float distanceFromHead = 0.7f;

	private SpriteRenderer sr;

	private SinScaleAnimate anim;

	private NPCController.BeckonType lastType;
}
