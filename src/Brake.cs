/*
 * Maps a linked rotation angle linearly onto the wheel's drag; 45 of 90 degrees gives 550.
 */
using UnityEngine;

[AddComponentMenu("Objects/Brake")]
public class Brake : MonoBehaviour {
	public Momentum wheel;
	public float maxAngle = 90.0f;
	public float minDrag = 100.0f;
	public float maxDrag = 1000.0f;
	 
	public void OnLinkedRotation(float angle) {
		if (wheel) {
			wheel.drag = minDrag + Mathf.Abs(angle) * (maxDrag-minDrag) / maxAngle;
		}
	}
}
