/*
 * Spawns wind blowers at random intervals drawn from frequency and reuses dead ones. Each time
 * nextBlast passes, Blower reuses the first dead blower or makes a new one, and each gets a
 * 10-second life. New blowers are made only while fewer than 40 exist; after that a blast is
 * skipped when none are dead. Positions come from a random radius object or from the
 * instanceRegion box.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindController : MonoBehaviour {

	public static WindController instance;

	public NumberLibrary.MinMax frequency;
	public GameObject blowTrailPrefab;

	List <WindBlower> blowTrails;

	public Transform instanceRegion;

	float nextBlast;

	public bool useRadii;
	public GameObject[] radii;

	void Start(){
		// The static instance is set in Start.
		instance = this;
	}

	void Update () {
		if (Time.time > nextBlast) {

			// Below 40 blowers a blast always happens; at 40 or more it needs a dead blower to
			// reuse.
			if (blowTrails == null || blowTrails.Count < 40) {
				Blower ();
			}else if (GetDeadBlower () != null) {
				Blower ();
			}

			// The next blast is scheduled whether or not one was spawned.
			nextBlast = Time.time + frequency.Get ();
		}
	}

	void Blower(){

		WindBlower b = GetDeadBlower ();

		// A dead blower is reused even while under the 40 cap.
		if (!b) {
			InstanceNewBlower (10f);
		}else {
			ReloadDeadBlower (b, 10f);
		}
	}

	WindBlower GetDeadBlower(){
		if (blowTrails == null) {
			return null;
		}else {
			foreach (WindBlower b in blowTrails) {
				if (b.dead) {
					return b;
				}
			}
		}
		return null;
	}

	void ReloadDeadBlower(WindBlower b, float lifeTime){
		b.transform.position = PositionInsideInstanceRegion ();
		b.Go (lifeTime);
	}

	Vector3 PositionInsideInstanceRegion(){

		if (useRadii) {
			GameObject ran = radii [Random.Range (0, radii.Length)];
			// The radius is half the object's world x scale, treating that scale as a diameter.
			return HelperMonkey.GetRandomPositionInsideRadius (ran.transform.position, ran.transform.lossyScale.x * 0.5f);

		}else {
			Vector3 pos = instanceRegion.position;
			Vector3 siz = instanceRegion.localScale;

			// Picks a random point in a box of localScale centred on the region's position;
			// rotation is ignored. Size (10, 2, 10) at the origin gives x in [-5, 5].
			pos.x += Random.Range (0, siz.x);
			pos.y += Random.Range	(0, siz.y);
			pos.z += Random.Range (0, siz.z);

			pos -= siz * 0.5f;

			return pos;
		}
	}

	void InstanceNewBlower(float lifeTime){
		
		GameObject x = Instantiate (blowTrailPrefab, PositionInsideInstanceRegion (), Quaternion.identity);

		if(blowTrails == null){
			blowTrails = new List<WindBlower> ();
		}

		WindBlower b = x.GetComponent<WindBlower> ();
		blowTrails.Add (b);

		b.Go (lifeTime);
	}
}
