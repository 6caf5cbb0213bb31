/*
 * Drives a hoverboard body from arrow-key messages, and switches its left and right indicator LEDs
 * and its motor sound. The arrow handlers only set tempSteer, acceleration and the forward and
 * back times. FixedUpdate reads these values and checks that a drive wheel is intact and no
 * prerequisite is disassembled. It then moves tankBody by an integrated local velocity, turns it
 * around a pivot and spins the wheels. Crash or disassembly messages switch the board off and
 * clear canOn, which FixedUpdate recomputes only while the board is on.
 */
using UnityEngine;
using System;

[AddComponentMenu("Objects/Hoverboard")]
public class Hoverboard : MonoBehaviour
{
	[Serializable]
	public class HoverboardWheel
	{
		public Disassemble wheel;
		public Vector3 rotateDirection;
		public float radius;
		public bool isDriveWheel;
		/// <summary>
		/// FixedUpdate compares this with Vector3.left and Vector3.right to decide which side a
		/// wheel is on when it reverses the wheel's spin during turns.
		/// </summary>
		public Vector3 leftOrRight = Vector3.left;
	}

	public GameObject tankBody;
	public bool canOn = true;
	public bool isOn = true;
	public float accelerationMultiplier = 1.0f;
	public float turnRadiusMultiplier = 1.0f;
	public float turnSpeedMultiplier = 1.0f;
	public float dragMultiplier = 0.01f;
	
	private float steer = 0.0f;
	/// <summary>
	/// Steering input held by the arrow handlers: -1 for left, 1 for right, 0 for none.
	/// </summary>
	private float tempSteer = 0.0f;
	private float acceleration = 0.0f;
	private bool isGrounded = false;
	
	private Vector3 relativeVelocity;

	/// <summary>
	/// Last delta time passed to each arrow handler. Zero means that key is released, which lets
	/// the release of one key keep the acceleration set by the other.
	/// </summary>
	private float forwardTime = 0f;
	private float backTime = 0f;
	
	public LED leftLight;
	public LED rightLight;
	
	public HoverboardWheel[] wheels;
	public float topSpeed = 0;
	public Vector3 forwardDirection = Vector3.zero;
	public float steerMultiplier = 0;
	public Disassemble[] prerequisites;
	public Transform rotationPoint;
	public Vector3 carUpAxis = Vector3.zero;
	public AudioClip motorStartSound;
	public AudioClip onSound;
	
	void Start ()
	{
	}

	public void OnLinkedTouch(bool onState)
	{
		if (!isOn && onState && canOn)
		{
			// Switching on lights both indicators.
			GetComponent<AudioSource>().PlayOneShot(onSound);
			rightLight.OnLinkedTouch(true);
			leftLight.OnLinkedTouch(true);
			isOn = onState;
		}
		if (isOn && !onState)
		{
			if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().Stop();
			
			rightLight.OnLinkedTouch(false);
			leftLight.OnLinkedTouch(false);
			
			isOn = onState;
		}
	}

	public void OnRightArrow(float deltatime)
	{
		if (!canOn || !isOn)
			return;
		
		if (deltatime > 0)
		{
			tempSteer = 1.0f;
			// While right is held the right indicator goes dark; it lights again on release.
			// Steering resets only if left is not the key held, so releasing right while left is
			// down keeps -1.
			rightLight.OnLinkedTouch(false);
		}
		else
		{
			if (tempSteer != -1.0f)
			{
				tempSteer = 0.0f;
			}
			rightLight.OnLinkedTouch(true);
		}
	}
	
	public void OnLeftArrow(float deltatime)
	{
		if (!canOn || !isOn)
			return;
		
		if (deltatime > 0)
		{
			tempSteer = -1.0f;
			leftLight.OnLinkedTouch(false);
		}
		else
		{
			if (tempSteer != 1.0f)
			{
				tempSteer = 0.0f;
			}
			leftLight.OnLinkedTouch(true);
		}
	}
	
	public void OnForwardArrow(float deltatime)
	{
		if (!canOn || !isOn)
			return;
		
		if (deltatime > 0)
		{
			// The motor start sound plays only when starting from rest.
			if (acceleration == 0.0f)
				GetComponent<AudioSource>().PlayOneShot(motorStartSound);
				
			acceleration = accelerationMultiplier;
			if (steer == 0f)
				steer = 0.001f;
		}
		else
		{
			// Releasing forward zeroes the acceleration only if back is not held.
			if (backTime == 0)
				acceleration = 0f;
		}
		
		forwardTime = deltatime;
	}
	
	public void OnBackArrow(float deltatime)
	{
		if (!canOn || !isOn)
			return;
		
		if (deltatime > 0)
		{
			acceleration = -accelerationMultiplier;
			steer = (steerMultiplier * tempSteer);
			if (steer == 0f)
				steer = 0.001f;
		}
		else
		{
			if (forwardTime == 0)
				acceleration = 0f;
		}
		
		backTime = deltatime;
	}

	void Update()
	{
		// Keeps this object's position on tankBody, which FixedUpdate moves.
		if (tankBody)
			transform.position = tankBody.transform.position;
	}

	void FixedUpdate()
	{				
		if (!isOn)
			return;
		
		// Driving stops entirely while any child Rigidbody exists, and canOn is not recomputed in
		// that case.
		if (GetComponentsInChildren<Rigidbody>().Length != 0)
			return;
		
		// canOn is rebuilt on every step. At least one intact drive wheel is needed, and any
		// disassembled prerequisite overrides it.
		canOn = false;
		foreach (HoverboardWheel wheel in wheels)
		{
			if (wheel.isDriveWheel && wheel.wheel.GetDisassembleState() == DisassembleState.Assembled)
			{
				canOn = true;
				break;
			}
		}
		
		foreach(Disassemble pre in prerequisites)
		{
			if (pre.GetDisassembleState() == DisassembleState.Disassembled)
			{
				canOn = false;
				break;
			}
		}
		
		// The body counts as grounded while its up axis is within 60 degrees of world up, since
		// the dot product is then above 0.5.
		if (Vector3.Dot(tankBody.transform.TransformDirection(carUpAxis), Vector3.up) > 0.5f)
			isGrounded = true;
		else
			isGrounded = false;
		
		if (!canOn && GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
			GetComponent<AudioSource>().Stop();
		
		if (canOn &&
		    forwardDirection != Vector3.zero)
		{			
			if (isGrounded)
			{
				Vector3 oldrelativevelocity = relativeVelocity;
				// Each step adds acceleration along forwardDirection times deltaTime and removes
				// the fraction dragMultiplier of the old value. For example, accel 1, forward
				// (0,0,1), dt 0.02, drag 0.01 and old z 0.1 give 0.1 + 0.02 - 0.001 = 0.119.
				Vector3 newrelativevelocity = oldrelativevelocity + (acceleration * forwardDirection * Time.deltaTime) - (dragMultiplier * oldrelativevelocity);
				// relativeVelocity is a displacement per step, so z divided by deltaTime is a
				// speed. An update that would reach topSpeed is dropped, not clamped. With
				// topSpeed at 0 the velocity never changes.
				if (Mathf.Abs(newrelativevelocity.z / Time.deltaTime) < topSpeed)
				{
					relativeVelocity = newrelativevelocity;
				}
				// Speeds at or below 0.1 snap to rest.
				if (Mathf.Abs(relativeVelocity.z / Time.deltaTime) <= 0.1f)
					relativeVelocity = Vector3.zero;
				Vector3 worldvelocity = tankBody.transform.TransformDirection(relativeVelocity);
				// The velocity is flattened onto the horizontal plane, so the board never climbs
				// or sinks.
				worldvelocity = Vector3.ProjectOnPlane(worldvelocity, Vector3.up);
				tankBody.transform.Translate(worldvelocity, Space.World);
				
				float angle = turnSpeedMultiplier * Mathf.Abs(tempSteer);
				// Turns about a point offset sideways from rotationPoint by turnRadiusMultiplier,
				// toward the turning side. With tempSteer at 0 the angle is 0.
				tankBody.transform.RotateAround(rotationPoint.transform.position + (tankBody.transform.right * turnRadiusMultiplier * Mathf.Sign(tempSteer)),  
				                                Vector3.up,  
				                                angle * Mathf.Rad2Deg * Time.deltaTime * Mathf.Sign(tempSteer));
	
				foreach (HoverboardWheel wheel in wheels)
				{
					if (wheel.wheel.GetDisassembleState() == DisassembleState.Assembled)
					{
						float leftRotMultiplier = 1;
						float rightRotMultiplier = 1;
						
						// While turning, the inner wheels spin backwards: steering -1 reverses the
						// left wheels and 1 reverses the right wheels.
						if (tempSteer != 0)
						{
							if (tempSteer == -1f)
								leftRotMultiplier = -1;
							if (tempSteer == 1f)
								rightRotMultiplier = -1;
						}
						
						// Spin in degrees is the distance travelled over the radius, signed by
						// forwardDirection.z. Turning with neither forward nor back held uses a
						// fixed 5 degrees.
						float rot = (Mathf.Sign (forwardDirection.z) * (relativeVelocity.z / wheel.radius) * Mathf.Rad2Deg);
						if (tempSteer != 0 && forwardTime == 0 && backTime == 0)
							rot = 5;
						
						if (wheel.leftOrRight == Vector3.left)
							rot *= leftRotMultiplier;
						if (wheel.leftOrRight == Vector3.right)
							rot *= rightRotMultiplier;
						
						if (Mathf.Abs(rot) > 0.01f)
							wheel.wheel.gameObject.transform.Rotate(wheel.rotateDirection, rot);
					}
				}
			}
			
			// sound
			if (GetComponent<AudioSource>() && 
			    (tempSteer != 0 || ((forwardTime != 0 || backTime != 0) && Mathf.Abs(relativeVelocity.z / Time.deltaTime) > 0.1f)))
			{
				// Play starts only when the clip is not already playing, so it is not restarted
				// every step.
				if (!GetComponent<AudioSource>().isPlaying)
				{
					GetComponent<AudioSource>().Play();
				}
			}
			
			if (GetComponent<AudioSource>() && 
			    (tempSteer == 0 && (Mathf.Abs(relativeVelocity.z / Time.deltaTime) < 0.1f) && GetComponent<AudioSource>().isPlaying))
			{
				// The loop stops once steering is released and speed has fallen under 0.1.
				GetComponent<AudioSource>().Stop();
			}
		}
	}
	
	public void OnLinkedCrash()
	{
		// Unlike OnLinkedTouch, this switches off whatever the current state is, and it also
		// blocks switching on again.
		isOn = false;
		canOn = false;
		if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
			GetComponent<AudioSource>().Stop();
		rightLight.OnLinkedTouch(false);
		leftLight.OnLinkedTouch(false);
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate != DisassembleState.Assembled)
		{
			isOn = false;
			canOn = false;
			if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().Stop();
			rightLight.OnLinkedTouch(false);
			leftLight.OnLinkedTouch(false);
		}
	}
}
