/*
 * Moves a wind gust along blowDirection with a bobbing child and trail for a limited time after a
 * random start delay; Go starts a run and Die ends it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WindBlower : MonoBehaviour
{
	public void Go(float lifeTime)
	{
		this.dead = false;
		base.StartCoroutine(this.Resurrect(lifeTime));
	}

	public IEnumerator Resurrect(float lifeTime)
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
		// Example: Go(3) with a 1-second delay moves the gust from 1 to 4 seconds after the call.
		this.dieAt = Time.time + lifeTime;
		this.movable = true;
		this.trailRenderer.enabled = true;
		yield break;
	}

	private void Update()
	{
		if (this.dead)
		{
			return;
		}
		if (!this.movable)
		{
			return;
		}
		// Without a child assigned, nothing moves even while active.
		if (this.child == null)
		{
			return;
		}
		this.child.localPosition = Vector3.up * this.amplitude * Mathf.Sin(this.yspeed * Time.time);
		base.transform.position += this.blowDirection * Time.deltaTime;
		if (Time.time > this.dieAt)
		{
			this.Die();
		}
	}

	private void Die()
	{
		this.dead = true;
		this.movable = false;
		this.trailRenderer.enabled = false;
	}

	public float yspeed;

	public Vector3 blowDirection;

	public float amplitude;

	public Transform child;

	private float dieAt;

	public bool dead;

	public TrailRenderer trailRenderer;

	private bool movable;
}
