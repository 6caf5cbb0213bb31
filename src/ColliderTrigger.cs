/*
 * Forces this object's collider to be a trigger on every physics step.
 */
using UnityEngine;

public class ColliderTrigger : MonoBehaviour {

	protected void FixedUpdate () {

		if(!this.GetComponent<Collider>().isTrigger) this.GetComponent<Collider>().isTrigger = true;

	}
}
