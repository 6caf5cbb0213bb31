/*
 * Glides the main camera toward the nextMove object while easing the orbit target toward
 * lookAtTarget, and stops once the camera is within a hundredth of a unit.
 */
using UnityEngine;

public class CameraAdvancedMover : MonoBehaviour {

	public MouseOrbit mouseOrbit;
	public CameraAdvancedMover nextMove;
	public Transform lookAtTarget;
	public float smoothTime;

	public bool containsCamera;

	/// <summary>
	/// SmoothDamp carries these between frames, one for the camera and one for the orbit target, so
	/// each eases on its own.
	/// </summary>
	private Vector3 cameraVelocity; 
	private Vector3 targetVelocity;

	void Start () {

		lookAtTarget = this.transform;
	}

	void LateUpdate () {

		containsCamera = this.GetComponent<Collider>().bounds.Contains(Camera.main.transform.position);

		if(nextMove) {

			Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, nextMove.transform.position, ref cameraVelocity, smoothTime);
			mouseOrbit.GetCameraTarget().position = Vector3.SmoothDamp(mouseOrbit.GetCameraTarget().position, lookAtTarget.position, ref targetVelocity, smoothTime);

			// Clearing nextMove ends the glide, so later frames leave the camera alone.
			if(Vector3.Distance(Camera.main.transform.position, nextMove.transform.position) < .01f) {
				nextMove = null;
			}

		}
	}
}
