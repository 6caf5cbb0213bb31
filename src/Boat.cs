/*
 * Drives a boat from arrow-key input and simulates it in physics steps. The arrow methods build up
 * steer and throttle values by 5 × deltatime and send each new value as OnLinkedRotation to the
 * steering wheel, rudder and throttle objects. The throttle objects can write values back through
 * the On…ThrottleRotation methods. FixedUpdate reads the shared values and checks the propellers,
 * prerequisites and tilt. It then pushes the Rigidbody at the propellers and rudder, spins the
 * propellers and plays the audio. Once Stop runs, canOn stays false and every later step returns
 * at once.
 */
using UnityEngine;

[AddComponentMenu("Objects/Boat")]
public class Boat : MonoBehaviour {

	/// <summary>
	/// Pairs a part that can be taken apart with the local axis it spins around in FixedUpdate.
	/// </summary>
	[System.Serializable]
	public class Propeller {
		public Disassemble propeller;		// The boat's propeller
		/// <summary>
		/// Used as the axis for Transform.Rotate; the angle per physics step is 0.1 × that side's
		/// throttle.
		/// </summary>
		public Vector3 rotateDirection;	// propeller rotation angle
	}
	public Propeller leftPropeller;
	public Propeller centerPropeller;
	public Propeller rightPropeller;
	public Disassemble rudder;				// The boat's rudder
	/// <summary>
	/// Local-space thrust vector; its length scales the force, and a zero vector disables all
	/// thrust, spin and sound.
	/// </summary>
	public Vector3 forwardDirection; 	// The forward direction of the boat
	/// <summary>
	/// If any of these is Disassembled, FixedUpdate stops the boat for good.
	/// </summary>
	public Disassemble[] prerequisites;	// boat lauching prerequisites
	// Up direction of boat mesh relative to local space.
	public Vector3 boatUpAxis;
	public GameObject steering;
	public GameObject leftThrottleObj;
	public GameObject rightThrottleObj;
	/// <summary>
	/// Cleared by FixedUpdate and Stop; nothing in this class sets it back to true.
	/// </summary>
	public bool canOn = true;
	private float steer;
	/// <summary>
	/// Kept below 120 in magnitude by HandleThrottle, but values written back by the throttle
	/// objects are stored unclamped.
	/// </summary>
	private float leftThrottle;
	private float rightThrottle;
	private bool isGrounded;

	void Start() {
	}

	public void OnRightArrow(float deltatime) {
		// With deltatime 0.02, steer grows by 0.1 per call; a step that would reach 360 is
		// refused, so steer stops just short of it.
		if (deltatime > 0.0f && Mathf.Abs(steer + (5.0f * deltatime)) < 360) {
			steer += (5.0f * deltatime);
			steering.SendMessage ("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
			rudder.SendMessage ("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
		}
		// Turning right also raises the left throttle and lowers the right one.
		HandleThrottle (deltatime, -deltatime);
	}

	public void OnLeftArrow(float deltatime) {
		if (deltatime > 0.0f) {
			if (Mathf.Abs (steer - (5.0f * deltatime)) < 360) {
				steer -= (5.0f * deltatime);
				steering.SendMessage ("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
				rudder.SendMessage ("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
			}
			HandleThrottle (-deltatime, deltatime);
		}
	}

	public void OnForwardArrow(float deltatime) {
		if (deltatime > 0.0f) {
			HandleThrottle (deltatime, deltatime);
		}
	}

	public void OnBackArrow(float deltatime) {
		if (deltatime > 0.0f) {
			HandleThrottle (-deltatime, -deltatime);
		}
	}

	/// <summary>
	/// Each side changes independently: a side whose step would reach magnitude 120 keeps its old
	/// value and sends no message.
	/// </summary>
	private void HandleThrottle(float deltaleft, float deltaright) {
		if (Mathf.Abs (leftThrottle + (5.0f * deltaleft)) < 120) {
			leftThrottle += (5.0f * deltaleft);
			leftThrottleObj.SendMessage ("OnLinkedRotation", leftThrottle, SendMessageOptions.DontRequireReceiver);
		}

		if (Mathf.Abs (rightThrottle + (5.0f * deltaright)) < 120) {
			rightThrottle += (5.0f * deltaright);
			rightThrottleObj.SendMessage ("OnLinkedRotation", rightThrottle, SendMessageOptions.DontRequireReceiver);
		}
	}

	// LOOK: This function is called from throttle left's linked movement, where angle is (-60 to 60)
	public void OnLeftThrottleRotation(float angle) {
		// Values written back after the boat has stopped are ignored.
		if (!canOn) {
			return;
		}
		leftThrottle = angle;
	}

	// LOOK: This function is called from throttle right's linked movement, where angle is (-60 to 60)
	public void OnRightThrottleRotation(float angle) {
		if (!canOn) {
			return;
		}
		rightThrottle = angle;
	}

	public void Stop() {
		canOn = false;
		if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().Stop();
		}
		if (GetComponent<Rigidbody>()) {
			Destroy (GetComponent<Rigidbody>());
		}
	}

	void FixedUpdate() {
		if (!canOn) {
			return;
		}

		// Recomputed every step: the boat can run only while at least one of the three propellers
		// is assembled.
		canOn = (leftPropeller.propeller.GetDisassembleState () == DisassembleState.Assembled) ||
						(centerPropeller.propeller.GetDisassembleState () == DisassembleState.Assembled)  ||
						(rightPropeller.propeller.GetDisassembleState () == DisassembleState.Assembled);

		foreach (Disassemble scr in prerequisites) {
			if (scr.GetDisassembleState() == DisassembleState.Disassembled) {
				canOn = false;
				break;
			}
		}
		
		// A dot product above 0.5 means the mesh's up axis is within 60 degrees of world up.
		if (Vector3.Dot(transform.TransformDirection(boatUpAxis), Vector3.up) > 0.5f) {
			isGrounded = true;
		} else {
			isGrounded = false;
		}

		if (!canOn) {
			// Not meet the boat launching prerequisites, stop and clean up resource.
			Stop();
			return;
		}

		// Nothing in this class turns these colliders back on.
		if (rightThrottle != 0 || leftThrottle != 0) {
			// Disable propeller collider
			leftPropeller.propeller.gameObject.GetComponent<Collider> ().enabled = false;
			rightPropeller.propeller.gameObject.GetComponent<Collider> ().enabled = false;
			centerPropeller.propeller.gameObject.GetComponent<Collider> ().enabled = false;
		}

		if (forwardDirection != Vector3.zero && ((Mathf.Abs(leftThrottle) > 0) || (Mathf.Abs(rightThrottle) > 0))) {
			// The Rigidbody is created on first thrust; without PrepRigidbody this step ends with
			// no force.
			if (GetComponent<Rigidbody>() == null) {
				// Look: Attempt to add the rigidbody
				PrepRigidbody rb = GetComponent<PrepRigidbody>();
				if (rb == null) {
					// Not possible. Abort.
					return;
				}
				rb.CreateRigidbody();
			}

			// A kinematic body gets no force and no propeller spin, but the sound below still
			// starts.
			if (!GetComponent<Rigidbody>().isKinematic) {
				Vector3 localV = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);

				if (isGrounded) {
					// Apply boat movement only on ground to prevent anomalous water friction.
					if (Mathf.Abs(leftThrottle) > 0) {
						// add paddle force to the propeller position, so that the force is tangential on the boat
						GetComponent<Rigidbody> ().AddForceAtPosition (transform.TransformDirection (leftThrottle * forwardDirection) * Time.deltaTime, leftPropeller.propeller.gameObject.transform.position);
						Debug.DrawLine(leftPropeller.propeller.gameObject.transform.position, leftPropeller.propeller.gameObject.transform.position + transform.TransformDirection(forwardDirection.normalized), Color.red);
					}

					if (Mathf.Abs(rightThrottle) > 0) {
						// add paddle force to the propeller position, so that the force is tangential on the boat
						GetComponent<Rigidbody> ().AddForceAtPosition (transform.TransformDirection (rightThrottle * forwardDirection) * Time.deltaTime, rightPropeller.propeller.gameObject.transform.position);
						Debug.DrawLine(rightPropeller.propeller.gameObject.transform.position, rightPropeller.propeller.gameObject.transform.position + transform.TransformDirection(forwardDirection.normalized), Color.red);
					}

					// Uses the mean throttle magnitude in the rudder's own frame, so a rudder
					// rotated by steer redirects the push; throttles 60 and -20 give 40.
					if (Mathf.Abs(leftThrottle) > 0 || Mathf.Abs(rightThrottle) > 0) {
						// add rudder force
						GetComponent<Rigidbody> ().AddForceAtPosition (rudder.transform.TransformDirection ((Mathf.Abs(leftThrottle) + Mathf.Abs(rightThrottle))/2 * forwardDirection) * Time.deltaTime, rudder.transform.position);
							Debug.DrawLine(rudder.transform.position,  rudder.transform.position + rudder.transform.TransformDirection(forwardDirection.normalized), Color.green);
					}
				}

				if (leftPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled) {
					leftPropeller.propeller.gameObject.transform.Rotate (leftPropeller.rotateDirection, 0.1f * leftThrottle);
				}
			
				if (rightPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled) {
					rightPropeller.propeller.gameObject.transform.Rotate (rightPropeller.rotateDirection, 0.1f * rightThrottle);
				}

				if (centerPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled) {
					// The centre propeller spins at the average rate: throttles 60 and 20 give 4
					// degrees per step.
					centerPropeller.propeller.gameObject.transform.Rotate (centerPropeller.rotateDirection, ((0.1f * leftThrottle) + (0.1f * rightThrottle)) / 2);
				}
			}

			// draw sound
			if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying) {
				// Once started, the audio only stops through Stop.
				GetComponent<AudioSource>().Play();
			}
		}
	}
}
