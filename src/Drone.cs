/*
 * Flies a drone from arrow-key input until it gains a Rigidbody or any prerequisite part is
 * disassembled. The arrow handlers only change the steer, pitch and acceleration values.
 * FixedUpdate then turns those values into lift, tilt, propeller spin, a velocity estimate and
 * engine sound pitch. A crash stops the propellers and disassembles the drone.
 */
using UnityEngine;

[AddComponentMenu("Objects/Drone")]
public class Drone : MonoBehaviour {
	public float topSpeed;
	public float accelerationMultiplier = 1.0f;
	public float turnRadiusMultiplier = 1.0f;
	public float turnSpeedMultiplier = 1.0f;
	public float dragMultiplier = 0.01f;
	public Vector3 forwardDirection;
	public float steerMultiplier;
	public Disassemble[] prerequisites;

	public Vector3 carUpAxis;
	public Vector3 steerAxis;
	public GameObject steering;
	public GameObject[] propellers;
	public float minHeight;
	public float maxHeight;
	public float flyAngle = 45.0f;
	float steer;
	float tempSteer;
	float acceleration;
	Vector3 relativeVelocity;
	float forwardTime;
	float backTime;
	float flyPitch;  //for flyAngle

	public void OnRightArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) {
			return;
		}
		// Steering changes by 5 degrees per second of input, so a 0.02 s step adds 0.1, and a step
		// stops being applied once the result would reach flyAngle.
		if (deltatime > 0.0f && Mathf.Abs(tempSteer + (5.0f * deltatime)) < flyAngle) {
			tempSteer += 5.0f * deltatime;
			if (steering) steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnLeftArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) {
			return;
		}
		if (!CheckPrerequisites()) {
			return;
		}
		if (deltatime > 0.0f && Mathf.Abs(tempSteer - (5.0f * deltatime)) < flyAngle) {
			tempSteer -= 5.0f * deltatime;
			if (steering) steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void OnForwardArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) {
			acceleration = 0.0f;
			return;
		}
		if (deltatime > 0.0f) {
			acceleration = accelerationMultiplier;
			steer = steerMultiplier * tempSteer;
			// A tiny nonzero steer keeps FixedUpdate's check on steer true when flying straight,
			// so the flight block only starts after the first forward or back press.
			if (steer == 0.0f) steer = .00001f;
			if (Mathf.Abs(flyPitch + (5.0f * deltatime)) < flyAngle) {
				flyPitch += 5.0f * deltatime;
			}
		}
		else {
			// Releasing forward clears acceleration only if back is not held, so holding back
			// keeps its reverse thrust.
			if (backTime == 0.0f)
				acceleration = 0.0f;
		}
		forwardTime = deltatime;
	}
	
	public void OnBackArrow(float deltatime) {
		if (GetComponent<Rigidbody>() || !CheckPrerequisites()) {
			acceleration = 0.0f;
			return;
		}
		if (deltatime > 0.0f) {
			acceleration = -accelerationMultiplier;
			steer = steerMultiplier * tempSteer;
			if (steer == 0.0f) steer = .00001f;
			if (Mathf.Abs(flyPitch - (5.0f * deltatime)) < flyAngle) {
				flyPitch -= 5.0f * deltatime;
			}
		}
		else {
			if (forwardTime == 0.0f)
				acceleration = 0.0f;
		}
		backTime = deltatime;
	} //End of OnBackArrow function.

	public void OnLinkedCrash() {
		if (GetComponent<Rigidbody>() != null) {
			return;
		}
		// Propellers are stopped before disassembly, and a drone that already has a Rigidbody
		// ignores further crashes.
		foreach (GameObject prop in propellers) {
			prop.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
		}
		Disassemble dis = GetComponent<Disassemble>();
		if (dis) {
			dis.OnDisassemble();
			dis.OnDisassemble();
		}
	}
	
	protected void OnCollisionEnter(Collision collision) {
		foreach (ContactPoint c in collision.contacts) {
			// Contacts are checked in order, and the search stops at the first contact on the root
			// collider. Otherwise the collision goes to the first child part whose
			// collisionThreshold is finite.
			if (c.thisCollider.gameObject == gameObject) {
				break;
			}
			if (c.thisCollider.transform.IsChildOf(transform) == true && c.thisCollider.gameObject.GetComponent<Disassemble>() != null && c.thisCollider.gameObject.GetComponent<Disassemble>().collisionThreshold != Mathf.Infinity) {
				c.thisCollider.gameObject.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
				break;
			}
		}
	} //End of OnCollisionEnter function.

	void FixedUpdate() {
		// Once a Rigidbody exists and the engine sound has fallen to its resting pitch of 0.5, the
		// sound is stopped and its AudioSource removed.
		if (GetComponent<Rigidbody>() && GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().pitch == 0.5f) {
			GetComponent<AudioSource>().Stop();
			Destroy(GetComponent<AudioSource>());
		} //End of if statement.

		//Prerequisites:
		if (!CheckPrerequisites()) {
			return;
		} //End of if statement.

		if (forwardDirection != Vector3.zero && Mathf.Abs(steer) > 0.0f) {
			// The drone counts as flying when it is more than 0.1 above minHeight, and in the air
			// it has no drag.
			bool isFly = transform.position.y > minHeight + 0.1f;
			float drag = isFly ? 0.0f : dragMultiplier;
			// Propellers spin in the air, or on the ground when steering is past 0.5 degrees.
			if ((isFly || Mathf.Abs(tempSteer) > 0.5f)) {
				foreach(GameObject prop in propellers) {
					prop.SendMessage("OnLinkedTouch", true, SendMessageOptions.DontRequireReceiver);
				}
			} else {
				foreach(GameObject prop in propellers) {
					prop.SendMessage("OnLinkedTouch", false, SendMessageOptions.DontRequireReceiver);
				}
			}
			if (GetComponent<Rigidbody>() != null) drag = 2*dragMultiplier;
			
			float ypos = 0.2f;
			float zpos = 0;
			// With no acceleration the drone stops climbing and moves down 0.04 along its own up
			// axis each step.
			if (acceleration == 0.0f) { ypos = 0.0f; zpos = -0.04f;
			}
			// Climb is clamped to the height band: at y 4.9 with maxHeight 5, ypos becomes 0.1.
			if (transform.position.y+ypos < minHeight) ypos = minHeight-transform.position.y;
			if (transform.position.y+ypos > maxHeight) ypos = maxHeight-transform.position.y;
			
			if (GetComponent<Rigidbody>() == null) {
				transform.Translate(0, ypos, 0, Space.World); //using Deltatime causes lesser height for the propeller.
				if (isFly) {
					transform.Translate(0, zpos, 0, Space.Self);
					// Roll comes from steering and pitch from flyPitch. With steerMultiplier 1 and
					// flyPitch 10, xSteer is 15 degrees.
					float zSteer = -1.5f*steerMultiplier * tempSteer;
					if (zSteer == 0.0f) zSteer = .00001f;
					float xSteer = 1.5f*steerMultiplier * flyPitch;

					transform.localEulerAngles = new Vector3(xSteer, transform.localEulerAngles.y, zSteer);
					if (Mathf.Abs(flyPitch) > 5) {
						// Forward drift per step is 0.1 times the sine of the pitch, so a pitch of
						// 30 gives 0.05.
						transform.Translate(0, 0, 0.1f*Mathf.Sin(Mathf.Deg2Rad*flyPitch), Space.Self);
					}
					if (Mathf.Abs(zSteer) > 0.01f) transform.Translate(-0.1f*zSteer*Time.deltaTime, 0, 0, Space.Self);
				}
				
			}
			// A new velocity is kept only while its speed, magnitude over deltaTime, stays below
			// topSpeed. Speeds of 0.01 or less snap to zero.
			Vector3 newVelocity = relativeVelocity + (acceleration * forwardDirection * Time.deltaTime) - (drag * relativeVelocity);
			if ((newVelocity.magnitude / Time.deltaTime) < topSpeed) {
				relativeVelocity = newVelocity;
			}
			if ((relativeVelocity.magnitude / Time.deltaTime) <= 0.01f) {
				relativeVelocity = Vector3.zero;
			}

			if (GetComponent<AudioSource>()) {
				if (!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
				
				// Pitch rises from 0.5 at rest to 2.5 at topSpeed.
				float pitch = 0.5f + (2 * (relativeVelocity.magnitude / Time.deltaTime) / topSpeed);
				if (GetComponent<AudioSource>().pitch != pitch) GetComponent<AudioSource>().pitch = pitch;
			} //End of if statement.
		} //End of if statement.
	} //End of FixedUpdate function.

	/// <summary>
	/// Returns false as soon as any prerequisite is disassembled, and true for an empty array.
	/// </summary>
	private bool CheckPrerequisites() {
		bool ret = true;
		foreach (Disassemble d in prerequisites) {
			if (d.GetDisassembleState() == DisassembleState.Disassembled) {
				ret = false;
				break;
			} //End of if statement.
		} //End of foreach loop.
		return ret;
	} //End of CheckPrerequisites() function.

	private void CreateRigidbody() {
		PrepRigidbody prep = GetComponent<PrepRigidbody>();
		prep.CreateRigidbody();
	} //End of CreateRigidbody() function.
} //End of class Drone.
