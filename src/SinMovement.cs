/*
 * Moves the object back and forth along world Z around its start position: amplitude is magnitude,
 * angular rate is speed.
 */
using UnityEngine;


public class SinMovement : MonoBehaviour {

	public float speed = 10.0f;
	public float magnitude = 5.0f;
	private Vector3 startPosition;

	void Start () {
		startPosition = transform.position;

	}

	void FixedUpdate () {

		transform.position = Vector3.forward*Mathf.Sin(Time.time * speed)*magnitude + startPosition;
	}
}
