using UnityEngine;

/// <summary>
/// Lifts its object's Rigidbody while it is under waterLevel, the more the deeper it is, and damps
/// its rise and fall there just enough that it comes to rest at the surface.
/// </summary>
public class Buoyancy : MonoBehaviour
{
	public float waterLevel = 0.0f;

	void FixedUpdate()
	{
		Rigidbody rb = GetComponent<Rigidbody>();
		float depth = waterLevel - transform.position.y;
		if (rb && depth > 0)
		{
			rb.AddForce(-Physics.gravity * (1 + depth), ForceMode.Acceleration);
			rb.AddForce(-2 * Mathf.Sqrt(Physics.gravity.magnitude) * rb.velocity.y * Vector3.up, ForceMode.Acceleration);
		}
	}
}
