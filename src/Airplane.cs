/*
 * Drives a plane as a non-physics vehicle controlled by arrow-key messages. The four On*Arrow
 * handlers update the shared steer, tempSteer and acceleration fields and send control-surface
 * angles to linked parts as OnLinkedRotation messages. FixedUpdate turns those fields into
 * velocity, movement, turning and ground-texture scrolling. Past v2Point.x the plane climbs along
 * takeOffCurve between minHeight and maxHeight. Once a Rigidbody exists (made by PrepRigidbody
 * after a crash, a detached prerequisite or too little speed in the air), input is ignored and
 * physics takes over. A deltatime of 0 or less marks a released key.
 */
using UnityEngine;

[AddComponentMenu("Objects/Airplane")]
public class Airplane : MonoBehaviour {

	/// <summary>
	/// Speed cap in units per second; velocity is stored per step, so it is compared against
	/// relativeVelocity.magnitude/Time.deltaTime.
	/// </summary>
	public float topSpeed;
	public float accelerationMultiplier = 1.0f;
	
	/// <summary>
	/// Direction that acceleration is applied along; while it is zero, FixedUpdate moves nothing.
	/// </summary>
	public Vector3 forwardDirection;
	
	public float turnRadiusMultiplier = 1.0f;
	public float steerMultiplier;
	public float turnSpeedMultiplier = 1.0f;
	
	/// <summary>
	/// Fraction of velocity removed each step on the ground (at or below minHeight+0.1); none is
	/// removed above that, and twice this once a Rigidbody exists.
	/// </summary>
	public float dragMultiplier = 0.01f;
	
	/// <summary>
	/// If any of these reports Disassembled, input is refused and, past v2Point, the plane is
	/// handed to physics.
	/// </summary>
	public Disassemble[] prerequisites;
	
	public Vector3 carUpAxis;
	
	public GameObject steering;
	public GameObject rudder;
	public GameObject[] leftAilerons;
	public GameObject[] rightAilerons;
	public GameObject[] spoilers;
	public GameObject leftRearAileron;
	public GameObject rightRearAileron;
	public GameObject ground;
	
	/// <summary>
	/// takeOffScaleX divides the height before takeOffCurve is sampled, and takeOffScaleY scales
	/// the sampled value into a climb per step.
	/// </summary>
	public float takeOffScaleX;
	public float takeOffScaleY;
	public AnimationCurve takeOffCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	/// <summary>
	/// Only x is read: beyond this X position the plane is in its take-off and flight phase.
	/// </summary>
	public Vector3 v2Point;
	/// <summary>
	/// Speed in units per second needed to leave the ground; dropping below it while above
	/// minHeight triggers the rigidbody.
	/// </summary>
	public float takeOffVelocity;
	public float minHeight;
	public float maxHeight;
	
	private float steer = 0;
	/// <summary>
	/// Steering angle in degrees built up by the arrow keys and kept under 60 in magnitude; steer
	/// is copied from it only when forward or back is pressed.
	/// </summary>
	private float tempSteer = 0;
	private float acceleration = 0;
	/// <summary>
	/// Displacement per fixed step, passed straight to Translate, which is why it is divided by
	/// Time.deltaTime wherever a speed is needed.
	/// </summary>
	private Vector3 relativeVelocity;
	/// <summary>
	/// forwardTime and backTime hold the last deltatime each handler received; each handler reads
	/// the other's value so acceleration is kept while the opposite key is still held.
	/// </summary>
	private float forwardTime = 0;
	private float backTime = 0;
	/// <summary>
	/// Spoiler deflection in degrees, 0 to 60; spoilerTime records when the back key was released
	/// so the spoilers can retract.
	/// </summary>
	private float spoilerAngle = 0;
	private float spoilerTime = 0;
	/// <summary>
	/// Time.time when the plane first passed v2Point; ground scrolling ramps up over the 4 seconds
	/// after it.
	/// </summary>
	private float flyTime = 0;
	private float distanceTravelled = 0;
	
	
	public void OnRightArrow(float deltatime) {
		
		//if rigidbody is enabled (flying) dont steer
		if(GetComponent<Rigidbody>()) return;

		if(!CheckPrerequisites())
			return;
		if(deltatime > 0) {
			// Steps by 5 degrees per second and only if the result stays under 60; at 59.99 a 0.1
			// step would give 60.09, so the angle stays put.
			if(Mathf.Abs(tempSteer + 5.0f * deltatime) < 60) {
				tempSteer += 5.0f * deltatime;
				
				// Steering and rudder share the angle, while the right ailerons get its negation
				// so the two wings deflect in opposite directions.
				steering.SendMessage("OnLinkedRotation",tempSteer,SendMessageOptions.DontRequireReceiver);
				rudder.SendMessage("OnLinkedRotation",tempSteer,SendMessageOptions.DontRequireReceiver);
				foreach(GameObject ail in leftAilerons) {
					ail.SendMessage("OnLinkedRotation",tempSteer,SendMessageOptions.DontRequireReceiver);
				}
				foreach(GameObject ail in rightAilerons) {
					ail.SendMessage("OnLinkedRotation",-tempSteer,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	
	}
	
	/// <summary>
	/// Mirror of OnRightArrow, stepping the angle the other way.
	/// </summary>
	public void OnLeftArrow(float deltatime) {
	
		if(GetComponent<Rigidbody>()) return;

		if(!CheckPrerequisites())
			return;
		if(deltatime > 0) {
			if(Mathf.Abs(tempSteer - 5.0f * deltatime) < 60) {
				tempSteer -= 5.0f * deltatime;
				
				steering.SendMessage("OnLinkedRotation",tempSteer,SendMessageOptions.DontRequireReceiver);
				rudder.SendMessage("OnLinkedRotation",tempSteer,SendMessageOptions.DontRequireReceiver);
				foreach(GameObject ail in leftAilerons) {
					ail.SendMessage("OnLinkedRotation",tempSteer,SendMessageOptions.DontRequireReceiver);
				}
				foreach(GameObject ail in rightAilerons) {
					ail.SendMessage("OnLinkedRotation",-tempSteer,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	
	}
	
	public void OnForwardArrow(float deltatime) {
		// Under physics or with a detached part, acceleration is zeroed so FixedUpdate applies
		// only drag.
		if(GetComponent<Rigidbody>() || !CheckPrerequisites())
		{
			acceleration = 0;
			return;
		}
		if(deltatime > 0) {
			acceleration = accelerationMultiplier;
			steer = steerMultiplier * tempSteer;
			// FixedUpdate runs only with a nonzero steer, and the turn radius divides by
			// Sin(steer), so exactly 0 is replaced by a tiny value.
			if(steer == 0) steer = 0.00001f;
		}
		else {
			// Releasing forward keeps acceleration while the back key still reports a positive
			// deltatime.
			if(backTime == 0) {
				acceleration = 0;
			}
		}
		
		forwardTime = deltatime;
	}
	
	public void OnBackArrow(float deltatime) {
		if(GetComponent<Rigidbody>() || !CheckPrerequisites())
		{
			acceleration = 0;
			return;
		}
		if(deltatime > 0) {
			// Reverse thrust is one fifth of the forward acceleration.
			acceleration = -0.2f * accelerationMultiplier;
			steer = steerMultiplier * tempSteer;
			if(steer == 0) steer = 0.00001f;
			
			spoilerTime = 0;
			// Spoilers open at 20 degrees per second while the key is held, capped at 60; clearing
			// spoilerTime restarts the retraction timer.
			spoilerAngle += 20 * deltatime;
			if(spoilerAngle > 60) spoilerAngle = 60;
			
			foreach(GameObject spoiler in spoilers) {
				spoiler.SendMessage("OnLinkedRotation",spoilerAngle,SendMessageOptions.DontRequireReceiver);
			}
		}
		else {
			if(forwardTime == 0) {
				acceleration = 0;
			}
			// The first released frame records the release time. Later frames subtract 20 times
			// the seconds since release from the current angle; at 0.5 s that frame removes 10.
			// The timer resets once the angle reaches 0.
			if(spoilerAngle > 0 && spoilerTime == 0) {
				spoilerTime = Time.time;
			}
			else {
				spoilerAngle -= 20 * (Time.time - spoilerTime);
				if(spoilerAngle < 0) {
					spoilerAngle = 0;
					spoilerTime = 0;
				}
				foreach(GameObject spoiler in spoilers) {
					spoiler.SendMessage("OnLinkedRotation",spoilerAngle,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		backTime = deltatime;
	}
	
	/// <summary>
	/// Hands the plane to physics once; later calls do nothing while a Rigidbody exists.
	/// </summary>
	public void OnLinkedCrash() {
		//will turn into rigidbody only
		//by calling airplane crash
		if(GetComponent<Rigidbody>() == null)
		{
			CreateRigidbody();
		}

	}
	protected void OnCollisionEnter(Collision collision) {
		// Forwards the collision only to the first contacted child part whose Disassemble has a
		// finite collisionThreshold; a contact on this object's own collider ends the scan.
		foreach(ContactPoint contact in collision.contacts) {
			if(contact.thisCollider.gameObject == this.gameObject)
				break;
			if(contact.thisCollider.transform.IsChildOf(transform) && contact.thisCollider.gameObject.GetComponent<Disassemble>()!=null) {
				if(contact.thisCollider.gameObject.GetComponent<Disassemble>().collisionThreshold != Mathf.Infinity) {
					contact.thisCollider.gameObject.SendMessage("OnCollisionEnter",collision,SendMessageOptions.DontRequireReceiver);
					break;
				}
			}
		}
	}
	
	void FixedUpdate() {
		
		//while flying
		//if there's a rigidbody, destroy audiosource
		if(GetComponent<Rigidbody>() && GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().pitch == 0.5f) {
			GetComponent<AudioSource>().Stop();
			Destroy(GetComponent<AudioSource>());
		}
		
		// Nothing moves until a forward or back press has set a nonzero steer and forwardDirection
		// is assigned.
		if(forwardDirection != Vector3.zero && Mathf.Abs(steer) > 0)
		{
			
			float factor = transform.position.y > minHeight+0.1f ? 0 : dragMultiplier;
			if(GetComponent<Rigidbody>()  != null) {
				factor = 2*dragMultiplier;
			}
			
			if(transform.position.x > v2Point.x) {
				if(flyTime == 0) {
					flyTime = Time.time;
				}
				// Backward motion is discarded in the flight phase.
				if(Vector3.Dot(relativeVelocity,forwardDirection) < 0) {
					relativeVelocity = Vector3.zero;
				}
				// Climb per step: upward while accelerating, downward when reversing, and a sink
				// of 0.01 with no throttle. With the default linear curve, y=2, takeOffScaleX=10
				// and takeOffScaleY=0.5 give 0.2*0.5 = +0.1.
				float target = (acceleration>0?1:-1) * takeOffCurve.Evaluate(transform.position.y/takeOffScaleX) * takeOffScaleY;
				if(acceleration == 0) {
					target = -0.01f;
				}
				// Clamps so the next height stays within minHeight..maxHeight.
				if(transform.position.y + target < minHeight) {
					target = minHeight - transform.position.y;
				}
				if(transform.position.y + target > maxHeight) {
					target = maxHeight - transform.position.y;
				}
				// Height changes only once the plane is above the ground band or at take-off
				// speed, and only without a Rigidbody.
				if(transform.position.y <= minHeight+0.1f && relativeVelocity.magnitude/Time.deltaTime < takeOffVelocity) {
				}
				else {
					if(GetComponent<Rigidbody>() == null)
						transform.Translate(0,target,0,Space.World);
				}
				// && binds before ||, so a detached prerequisite alone is enough to hand the plane
				// to physics.
				if(transform.position.y > minHeight && relativeVelocity.magnitude/Time.deltaTime < takeOffVelocity || !CheckPrerequisites()) {
					CreateRigidbody();
				}
				if(GetComponent<Rigidbody>() == null) {
					// The current height is sent as the rotation value to this object's own
					// components and to both rear ailerons.
					gameObject.SendMessage("OnLinkedRotation",transform.position.y,SendMessageOptions.DontRequireReceiver);
					leftRearAileron.SendMessage("OnLinkedRotation",transform.position.y,SendMessageOptions.DontRequireReceiver);
					rightRearAileron.SendMessage("OnLinkedRotation",transform.position.y,SendMessageOptions.DontRequireReceiver);
				}
				// Here the plane does not translate forward; motion is shown by scrolling the
				// ground by half the step displacement, ramped from 0 to full over 4 seconds after
				// flyTime.
				distanceTravelled += relativeVelocity.magnitude/2*Mathf.Clamp((Time.time - flyTime)/4,0,1);
				ground.GetComponent<Renderer>().materials[0].mainTextureOffset = new Vector2(Mathf.Repeat(distanceTravelled,1),0);
				// The detail map is offset by distance times its tiling, so it scrolls at the same
				// world rate as the main texture.
				if(ground.GetComponent<Renderer>().materials[0].HasProperty("_DetailAlbedoMap")) {
					Vector2 detailOffset = ground.GetComponent<Renderer>().materials[0].GetTextureOffset("_DetailAlbedoMap");
					Vector2 detailScale = ground.GetComponent<Renderer>().materials[0].GetTextureScale("_DetailAlbedoMap");
					detailOffset = new Vector2(Mathf.Repeat(distanceTravelled*detailScale.x,1),0);
					ground.GetComponent<Renderer>().materials[0].SetTextureOffset("_DetailAlbedoMap",detailOffset);
				}
				if(GetComponent<Rigidbody>() == null) {
					// In flight, steering sets the rotation about local X to -1.5 times the scaled
					// steer and drifts the plane along world Z by 0.1 times that angle per second.
					float appliedSteer = -1.5f * steerMultiplier * tempSteer;
					if(appliedSteer == 0) appliedSteer = 0.00001f;
					float sharpness = Mathf.Sign(appliedSteer) * turnRadiusMultiplier/Mathf.Sin(appliedSteer * Mathf.Deg2Rad);
					float turnSpeed = turnSpeedMultiplier * relativeVelocity.magnitude/sharpness;
					Vector3 targetRotation = new Vector3(appliedSteer,transform.localEulerAngles.y,transform.localEulerAngles.z);
					
					transform.localEulerAngles = targetRotation;
					transform.Translate(0,0,0.1f*appliedSteer*Time.deltaTime,Space.World);
				}
			}
			else {
				if(GetComponent<Rigidbody>()  == null) {

					// Ground phase: moves by the per-step displacement in local space, then turns
					// about a pivot on the plane's forward axis.
					transform.Translate(relativeVelocity);
					// Turn radius equals turnRadiusMultiplier/|sin(steer)|; a multiplier of 2 and
					// 30 degrees give 4. Angular speed is speed over radius, with its sign flipped
					// when moving backward so reversing turns the other way.
					float sharpness = Mathf.Sign(steer) * turnRadiusMultiplier/Mathf.Sin(steer * Mathf.Deg2Rad);
					float turnSpeed = Mathf.Sign(Vector3.Dot(forwardDirection,relativeVelocity)) * turnSpeedMultiplier * relativeVelocity.magnitude/sharpness;
					transform.RotateAround(transform.position-transform.forward*sharpness*Mathf.Sign(steer),transform.up,turnSpeed * Mathf.Rad2Deg * Time.deltaTime * steer);
				}
			}
			// Adds this step's acceleration along forwardDirection and removes factor times the
			// current velocity; the result is kept only when it stays under topSpeed, otherwise
			// the previous velocity stays.
			Vector3 tempVel = relativeVelocity + acceleration * forwardDirection * Time.deltaTime - factor * (relativeVelocity);
			if(tempVel.magnitude/Time.deltaTime < topSpeed)
				relativeVelocity = tempVel;

			// Speeds at or below 0.01 units per second snap to zero.
			if(relativeVelocity.magnitude/Time.deltaTime <= 0.01f) {
				relativeVelocity = Vector3.zero;
			}

			if(GetComponent<AudioSource>()) {
				if(!GetComponent<AudioSource>().isPlaying) {
					GetComponent<AudioSource>().Play();
				}
				// Pitch rises linearly from 0.5 at rest to 2.5 at topSpeed.
				float newPitch = 0.5f + 2 * (relativeVelocity.magnitude/Time.deltaTime / topSpeed);
				if(GetComponent<AudioSource>().pitch != newPitch) {
					GetComponent<AudioSource>().pitch = newPitch;
				}
			}
		}
	}
	
	/// <summary>
	/// True unless some prerequisite reports Disassembled; an empty array passes.
	/// </summary>
	private bool CheckPrerequisites() {
		bool pass = true;
		foreach(Disassemble dis in prerequisites) {
			if(dis.GetDisassembleState()==DisassembleState.Disassembled) {
				pass = false;
				break;
			}
		}
		return pass;
	}
	
	/// <summary>
	/// Delegates to the PrepRigidbody component on this object.
	/// </summary>
	private void CreateRigidbody() {
		PrepRigidbody prb = GetComponent<PrepRigidbody>();
		prb.CreateRigidbody();
	}
}
