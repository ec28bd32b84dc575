using UnityEngine;

/// <summary>
/// Spins about its own position on Z by speed degrees per frame, so the rate depends on frame rate.
/// </summary>
public class SelfRotate : MonoBehaviour {

	public float speed = 0.2f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.RotateAround(transform.position,Vector3.forward,speed);
	}
}
