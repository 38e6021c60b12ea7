/*
 * Loops one particle for each starterNodes entry along the nodes path. Restart spawns the
 * particles at their starter nodes, aims each node at the next one, and hides the prefab. Each
 * frame, a particle turns toward its current node's rotation and moves toward its position at
 * speed. Within 0.3 units it advances to the next node, wrapping from the last node back to node 0
 * by teleporting.
 */
using UnityEngine;

public class WaterAnimator : MonoBehaviour {
	
	public Transform[] nodes;
	public float turnSpeed = 3;
	public bool restart;
	public GameObject particlePrefab;
	public float speed;

	public int[] starterNodes;	// these can be any numbers, as long as they're in range.
	// this is nice because it allows multiple particles (possibly nice for a full lake simulation)

	GameObject[] instancedParticles;
	int[] currentNodes;

	void Start () {
		Restart ();
		
	}

	void Restart(){
		if (instancedParticles != null) {
			DestroyInstancedParticles ();
		}

		// One particle is made for each starter index.
		instancedParticles = new GameObject[starterNodes.Length];
		for (int i = 0; i < instancedParticles.Length; i++) {
			
			instancedParticles [i] = Instantiate (particlePrefab);
			// Activation is explicit because the prefab is deactivated at the end of Restart, and
			// later clones copy that inactive state.
			instancedParticles [i].SetActive (true);
		}

		currentNodes = new int[starterNodes.Length];
		for (int i = 0; i < currentNodes.Length; i++) {
			
			currentNodes [i] = starterNodes[i];
			instancedParticles [i].transform.position = nodes [currentNodes [i]].position;
		}

		// axis
		for (int i = 0; i < nodes.Length - 1; i++) {
			// The loop stops one short, so the last node keeps its own rotation.
			nodes [i].transform.LookAt (nodes [i + 1].transform);
		}

		particlePrefab.SetActive (false);
	}

	void DestroyInstancedParticles(){
		for (int i = 0; i < instancedParticles.Length; i++) {
			Destroy (instancedParticles [i]);
		}
	}

	void Update () {
		// Setting restart in the inspector rebuilds the particles once and clears the flag.
		if (restart) {
			Restart ();
			restart = false;
		}

		if (instancedParticles == null) {
			return;
		}

		for (int i = 0; i < instancedParticles.Length; i++) {
			
			MoveInstanceTowardsNode (i);
		}
	}

	void MoveInstanceTowardsNode(int index){

		Transform tr = instancedParticles [index].transform;
		Vector3 target = nodes[currentNodes[index]].position;
		Quaternion rot = nodes [currentNodes [index]].rotation;

		tr.rotation = Quaternion.Lerp (tr.rotation, rot, Time.deltaTime * turnSpeed);

		tr.position = Vector3.MoveTowards (tr.position, target, Time.deltaTime * speed);

		// A 0.3-unit threshold avoids needing an exact landing on the node.
		if(Vector3.Distance(tr.position, target) < 0.3){
			NextNode (index);
		}
	}

	void NextNode(int index){

		currentNodes [index]++;

		// With 5 nodes, index 4 advances to 5, which is greater than 4, so it wraps to 0 and the
		// particle is teleported there instead of travelling back.
		if (currentNodes [index] > nodes.Length - 1) {
			currentNodes [index] = 0;
			instancedParticles [index].transform.position = nodes [currentNodes [index]].position;
		}
	}
}
