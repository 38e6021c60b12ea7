/*
 * Advances a ParticleSystem by hand with unscaled delta time, so particles keep moving when
 * Time.timeScale is zero. With autoPlay on, simulation begins after delay real-time seconds. Play
 * and Stop switch the GameObject's activity together with the simulation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnscaledTimeParticleEmitter : MonoBehaviour {

	ParticleSystem ps;
	public float delay = 0f;
	public bool autoPlay = true;
	bool playing;

	// Use this for initialization
	void Start () {
		ps = GetComponent<ParticleSystem>();
		if (autoPlay) {
			StartCoroutine(StartWithDelay());
		}
	}

	IEnumerator StartWithDelay() {
		yield return new WaitForSecondsRealtime(delay);
		playing = true;
	}
	
	// Update is called once per frame
	void Update () {


		if (!playing)
			return;

		ps.Simulate(Time.unscaledDeltaTime,withChildren:true,restart:false);
	}

	public void Play()
	{
		this.gameObject.SetActive(true);
		this.playing = true;

		ps.Play();
	}

	public void Stop()
	{
		this.gameObject.SetActive(false);
		this.playing = false;

		ps.Stop();
	}
}
