/*
 * Limits how many point lights glow at once by fading in only those closest to the player. Awake
 * keeps the Point-type entries of lightsInScene; each frame Update measures distances, sorts
 * nearest first, fades lights toward full or zero intensity and disables them once nearly dark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PointLightManager : MonoBehaviour
{
	private void Awake()
	{
		List<PointLightManager.LightHolder> list = new List<PointLightManager.LightHolder>();
		for (int i = 0; i < this.lightsInScene.Length; i++)
		{
			if (this.lightsInScene[i].type == LightType.Point)
			{
				PointLightManager.LightHolder lightHolder = new PointLightManager.LightHolder();
				list.Add(lightHolder);
				lightHolder.pointLight = this.lightsInScene[i];
			}
		}
		this.pointLights = list.ToArray();
	}

	private void Update()
	{
		if (Player.instance == null)
		{
			return;
		}
		for (int i = 0; i < this.pointLights.Length; i++)
		{
			this.pointLights[i].distance = Vector3.Distance(Player.instance.transform.position, this.pointLights[i].pointLight.transform.position);
		}
		this.SortByDistance();
		for (int j = 0; j < this.pointLights.Length; j++)
		{
			// After sorting, indexes below maxLights are the nearest; with five lights and
			// maxLights 3 the nearest three fade up and the other two fade out.
			this.pointLights[j].close = (j < this.maxLights);
			this.pointLights[j].pointLight.intensity = Mathf.Lerp(this.pointLights[j].pointLight.intensity, this.pointLights[j].close ? this.intensity : 0f, Time.deltaTime * this.lerpSpeed);
			// The 0.01 threshold turns a faded light fully off instead of rendering it at
			// near-zero intensity.
			this.pointLights[j].pointLight.enabled = (this.pointLights[j].pointLight.intensity > 0.01f);
		}
	}

	private void SortByDistance()
	{
		Array.Sort<PointLightManager.LightHolder>(this.pointLights, (PointLightManager.LightHolder x, PointLightManager.LightHolder y) => x.distance.CompareTo(y.distance));
	}

	public Light[] lightsInScene;

	public PointLightManager.LightHolder[] pointLights;

	public int maxLights = 3;

	public float lerpSpeed = 10f;

	public float intensity = 1f;

	[Serializable]
	public class LightHolder
	{
		public Light pointLight;

		public bool close;

		public float distance;
	}
}
