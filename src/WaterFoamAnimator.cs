/*
 * Animates foam on its own copy of the renderer's material: a coroutine picks a new alpha cutoff
 * target at random intervals, and Update eases the cutoff toward it while scrolling the texture
 * sideways and bobbing it vertically.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WaterFoamAnimator : MonoBehaviour
{
	private void Start()
	{
		MeshRenderer component = base.GetComponent<MeshRenderer>();
		// Copying the shared material keeps these per-frame changes from reaching other renderers
		// that share it.
		this.instancedMaterial = UnityEngine.Object.Instantiate<Material>(component.sharedMaterial);
		base.GetComponent<MeshRenderer>().sharedMaterial = this.instancedMaterial;
		base.StartCoroutine(this.AnimateCutoff());
	}

	private IEnumerator AnimateCutoff()
	{
		for (;;)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 1.5f));
			// A new target every 0.2 to 1.5 seconds, drawn between cutOffMax and cutOffMin.
			this.cutOffTarget = UnityEngine.Random.Range(this.cutOffMax, this.cutOffMin);
		}
	}

	private void Update()
	{
		this.cutOffCurrent = Mathf.Lerp(this.cutOffCurrent, this.cutOffTarget, Time.deltaTime * this.interpolateSpeed);
		this.instancedMaterial.SetFloat("_Cutoff", this.cutOffCurrent);
		this.textureOffset.x = this.textureOffset.x + Time.deltaTime * this.offsetSpeed;
		this.textureOffset.y = this.amplitude * Mathf.Sin(this.speed * Time.time);
		this.instancedMaterial.SetTextureOffset("_MainTex", this.textureOffset);
	}

	public float offsetSpeed;

	public float amplitude;

	public float speed;

	private float cutOffTarget;

	private float cutOffCurrent;

	private Vector2 textureOffset;

	public float interpolateSpeed = 2f;

	public float cutOffMin;

	public float cutOffMax;

	private Material instancedMaterial;
}
