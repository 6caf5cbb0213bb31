using UnityEngine;

/// <summary>
/// Places its object along movement, from where it starts, at curve.Evaluate of each linked movement.
/// </summary>
public class LinkedMovementCurve : MonoBehaviour
{
	public AnimationCurve curve;
	public Vector3 movement;

	Vector3 startPosition;

	void Awake()
	{
		startPosition = transform.localPosition;
	}

	public void OnLinkedMovement(float t)
	{
		transform.localPosition = startPosition + movement * curve.Evaluate(t);
	}
}
