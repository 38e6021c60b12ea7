/*
 * Debug helper that keeps a green sphere cursor near the player, steered on the ground plane by
 * the free-camera axes of Rewired player 0, and throws a physics cube when P is pressed. The
 * object survives scene loads; the sphere and the Rewired player are created lazily on first use.
 */
using System;
using Rewired;
using UnityEngine;

public class TestCursor : MonoBehaviour
{
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Update()
	{
		if (Player.instance == null)
		{
			return;
		}
		Transform transform = Player.instance.transform;
		this.Crsr().position = transform.position + this.offset;
		float axis = this.Controller().GetAxis("freeCam_pitch");
		float axis2 = this.Controller().GetAxis("freeCam_orientation");
		Vector3 vector = Camera.main.transform.forward;
		vector *= axis;
		// Pitch moves along the camera's forward and orientation along its right; zeroing y keeps
		// the cursor moving only horizontally.
		Vector3 vector2 = Camera.main.transform.right * axis2 + vector;
		vector2.y = 0f;
		vector2 *= NumberLibrary.Get().cursorSpeed * Time.deltaTime;
		this.offset += vector2;
		this.offset = HelperMonkey.ClampMagnitude(this.offset, 3f);
		this.ThrowStuff_Update();
	}

	private Transform Crsr()
	{
		if (this.crsr == null)
		{
			this.crsr = HelperMonkey.DrawSphere(Vector3.zero, Color.green, 0.5f, -1f).transform;
		}
		return this.crsr;
	}

	public Rewired.Player Controller()
	{
		if (this.controller == null)
		{
			this.controller = ReInput.players.GetPlayer(0);
		}
		return this.controller;
	}

	private void ThrowStuff_Update()
	{
		if (Input.GetKeyDown(KeyCode.P))
		{
			this.Throw();
		}
	}

	private void Throw()
	{
		GameObject gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
		gameObject.transform.localScale *= 0.5f;
		// Spawns the half-size cube 0.3 units ahead of and 2 units above the player, then launches
		// it with an impulse along forward tilted by upwardOffset.
		gameObject.transform.position = Player.instance.transform.position + Player.instance.transform.forward * 0.3f + Vector3.up * 2f;
		Rigidbody rigidbody = this.CreateRigidbody(gameObject);
		Vector3 normalized = (Player.instance.transform.forward + NumberLibrary.Get().upwardOffset).normalized;
		rigidbody.AddForce(normalized * NumberLibrary.Get().testForce, ForceMode.Impulse);
	}

	private Rigidbody CreateRigidbody(GameObject onObj)
	{
		Rigidbody rigidbody = onObj.AddComponent<Rigidbody>();
		rigidbody.mass = this.mass;
		// dra is applied as the body's linear drag.
		rigidbody.drag = this.dra;
		rigidbody.angularDrag = this.angularDrag;
		rigidbody.useGravity = true;
		return rigidbody;
	}

	private Vector3 offset;

	private Transform crsr;

	private Rewired.Player controller;

	public float mass = 15f;

	public float dra = 2f;

	public float angularDrag = 2f;
}
