/*
 * Moves a car by hand rather than through the physics engine. The arrow and steering callbacks set
 * a steering angle and an acceleration sign. FixedUpdate then adds these into a local per-step
 * velocity, moves and turns the transform around a pivot, and spins the assembled wheels. Each
 * step it first rebuilds canOn from the assembly state of the drive wheels and prerequisites, and
 * it treats a tilted car as not grounded. Steering, throttle, brake, hub and engine parts follow
 * along through OnLinkedRotation messages.
 */
using System;
using UnityEngine;

[AddComponentMenu("Objects/Car")]
public class Car : MonoBehaviour
{
	[Serializable]
	public class CarWheel
	{
		public Disassemble wheel;
		public GameObject wheelHub;
		/// <summary>
		/// The wheel spins about this axis, and radius turns distance into angle: angle in radians
		/// = distance / radius.
		/// </summary>
		public Vector3 rotateDirection;
		public float radius;
		public bool isDriveWheel;
	}
	
	public CarWheel[] wheels;
	public float topSpeed;
	
	/// <summary>
	/// Local direction that acceleration is applied along; a zero vector stops all movement in
	/// FixedUpdate.
	/// </summary>
	public Vector3 forwardDirection;
	public float steerMultiplier;
	
	/// <summary>
	/// Once this is false, FixedUpdate returns at its first check, so it is no longer rebuilt
	/// there.
	/// </summary>
	public bool canOn = true;
	public Disassemble[] prerequisites;

	//Create a variable to get the Car's Up axis
	public Vector3 carUpAxis;	
	
	public GameObject[] steerings;
	
	public float steerSensitivity = 5f;
	public float accelerationMultiplier = 1.0f;
	public float turnRadiusMultiplier = 1.0f;
	public float turnSpeedMultiplier = 1.0f;
	public float dragMultiplier = 0.01f;
	
	public AudioClip engineStartSound;
	public AudioClip engineRevSound;
	
	public Light[] brakeLights;
	public GameObject[] engines;
	public GameObject[] brakes;
	public GameObject[] throttles;
	
	/// <summary>
	/// steer is tempSteer times steerMultiplier, in degrees; tempSteer is the raw angle passed on
	/// to the steering objects and hubs.
	/// </summary>
	private float steer = 0.0f;
	private float tempSteer = 0.0f;
	private float acceleration = 0.0f;
	
	private bool isGrounded = false;
	private bool isStarted = false;
	
	private float engineRot = 0.0f;
	
	/// <summary>
	/// Displacement per fixed step, not per second, so it is divided by Time.fixedDeltaTime before
	/// being compared with topSpeed.
	/// </summary>
	private Vector3 relativeVelocity;
	
	//for achievement
	private float forwardTime;
	private float backTime;	
	private bool turtleAchievement;
	
	// Use this for initialization	
	void Start ()
	{			
	}
	
	public void OnRightArrow(float deltatime)
	{		
		// Refuses a step that would push tempSteer to 360 or beyond; with sensitivity 5 and
		// deltatime 0.02, each call adds 0.1.
		if(deltatime > 0f && Mathf.Abs(tempSteer + steerSensitivity * deltatime) < 360f)
		{
			tempSteer += steerSensitivity * deltatime;
			steer = steerMultiplier * tempSteer;
			
			//linked rotation
			foreach (GameObject steering in steerings)
			{
				steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
			}
			foreach (CarWheel wheel in wheels)
			{
				if(wheel.wheelHub != null)
				{
					wheel.wheelHub.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public void OnLeftArrow(float deltatime)
	{		
		if(deltatime > 0f && Mathf.Abs(tempSteer - steerSensitivity * deltatime) < 360f)
		{
			tempSteer -= steerSensitivity * deltatime;
			steer = steerMultiplier * tempSteer;
			
			//linked rotation
			foreach(GameObject steering in steerings)
			{
				steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
			}
			foreach (CarWheel wheel in wheels)
			{
				if(wheel.wheelHub != null)
				{
					wheel.wheelHub.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public void OnForwardArrow(float deltatime)
	{
		if (canOn)
		{
			if(deltatime > 0f)
			{
				// The rev sound plays only when the car moves from coasting to throttle, not on
				// every held frame.
				if(acceleration == 0f && engineRevSound)
				{
					//PlayOneShot
					PlayOneShot(engineRevSound);
				}
				
				acceleration = accelerationMultiplier;
				steer = steerMultiplier * tempSteer;
				// FixedUpdate moves only when steer is nonzero; 0.001 degrees gives a turning
				// radius near 57296 times turnRadiusMultiplier, so the car goes almost straight.
				if(steer == 0f)
				{
					steer = 0.001f;
				}
				
				foreach (GameObject throttle in throttles)
				{
					throttle.SendMessage("OnLinkedRotation", Mathf.Clamp(2f * deltatime, 0f, 1f), SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				// Releasing forward cuts power only if back is not held.
				if(backTime == 0)
				{
					acceleration = 0f;
					foreach (GameObject throttle in throttles)
					{
						throttle.SendMessage("OnLinkedRotation", 0, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			
			forwardTime = deltatime;
		}
	}
	public void OnBackArrow(float deltatime)
	{
		if(canOn)
		{
			if(deltatime > 0f)
			{
				acceleration = -accelerationMultiplier;
				steer = steerMultiplier * tempSteer;
				if(steer == 0f)
				{
					steer = 0.001f;
				}
				
				foreach (Light brakeLight in brakeLights)
				{
					brakeLight.enabled = true;
				}
				
				foreach (GameObject brake in brakes)
				{
					brake.SendMessage("OnLinkedRotation", Mathf.Clamp(2f * deltatime, 0f, 1f), SendMessageOptions.DontRequireReceiver);
				}
			}
			else
			{
				if(forwardTime == 0)
				{
					acceleration = 0f;
					
					foreach (Light brakeLight in brakeLights)
					{
						brakeLight.enabled = false;
					}
					foreach (GameObject brake in brakes)
					{
						brake.SendMessage("OnLinkedRotation", 0, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			
			backTime = deltatime;
		}
	}
	
	public void OnSteeringRotation(float angle)
	{
		if(canOn)
		{
			steer = steerMultiplier * angle;
			tempSteer = angle;
		}
	}
	
	public void OnSteeringDragStop()
	{
	}
	
	void FixedUpdate ()
	{	
		if(!canOn)
		{
			return;
		}
		
		// canOn ends up true only if at least one drive wheel is assembled and no prerequisite is
		// disassembled; an empty wheels array gives false.
		canOn = false;
		foreach (CarWheel wheel in wheels)
		{
			if ( wheel.isDriveWheel && wheel.wheel.GetDisassembleState() == DisassembleState.Assembled )
			{
				canOn = true;
				break;
			}
		}
		foreach (Disassemble prerequisite in prerequisites)
		{
			if ( prerequisite.GetDisassembleState() == DisassembleState.Disassembled )
			{
				canOn = false;
				break;
			}
		}
		
		if (Vector3.Dot(transform.TransformDirection(carUpAxis), Vector3.up) > 0.5f)
		{
			isGrounded = true;
		}
		else
		{
			isGrounded = false;
			
			if(!turtleAchievement)
			{
				AchievementManager.Instance.UnlockAchievement("TURTLE");
				turtleAchievement = true;
			}
		}
		// Stops the engine loop so it restarts with its start sound when the car can move again.
		if(!canOn)
		{
			if(GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying)
			{
				GetComponent<AudioSource>().Stop();
			}
			isStarted = false;
			return;
		}
		
		if(forwardDirection != Vector3.zero && Mathf.Abs(steer) > 0f)
		{			
			if(isGrounded)
			{
				// v' = v + a·f·dt − drag·v; from rest with a = 1, f = (0,0,1), dt = 0.02, v.z
				// becomes 0.02 per step, or 1 unit per second.
				Vector3 newVelocity = relativeVelocity + acceleration * forwardDirection * Time.fixedDeltaTime - dragMultiplier * relativeVelocity;
				// A step that would reach topSpeed is dropped and the old velocity kept.
				if(Mathf.Abs(newVelocity.z / Time.fixedDeltaTime) < topSpeed)
				{
					relativeVelocity = newVelocity;
				}
				// Speeds of 0.1 units per second or less snap to zero, so drag cannot leave the
				// car creeping.
				if(Mathf.Abs(relativeVelocity.z / Time.fixedDeltaTime) <= 0.1f)
				{
					relativeVelocity = Vector3.zero;
				}
				
				transform.Translate(relativeVelocity, Space.Self);
				
				// Radius = turnRadiusMultiplier / |sin steer|; at 30 degrees and multiplier 1 it
				// is 2, and turningRate is v.z/2 radians per second.
				float turningRadius = ((Mathf.Sign(steer) * turnRadiusMultiplier) / Mathf.Sin(steer * Mathf.Deg2Rad));
				float turningRate = (turnSpeedMultiplier * relativeVelocity.z) / turningRadius;
				transform.RotateAround(transform.position - transform.TransformDirection(transform.right) * turningRadius * Mathf.Sign(steer), transform.up, turningRate * Mathf.Rad2Deg * Time.fixedDeltaTime * Mathf.Sign(steer));
			
				
				foreach (CarWheel wheel in wheels)
				{
					if ( wheel.wheel.GetDisassembleState() == DisassembleState.Assembled )
						wheel.wheel.gameObject.transform.Rotate(wheel.rotateDirection, Mathf.Sign(forwardDirection.z) * relativeVelocity.z / wheel.radius * Mathf.Rad2Deg);
				}
			}
			AudioSource source = GetComponent<AudioSource>();
			if(source)
			{
				if(!source.isPlaying)
				{
					isStarted = true;
					source.Play();
					if(engineStartSound)
					{
						//PlayOneShot
						PlayOneShot(engineStartSound);
					}
				}				
				
				// Pitch runs from 1 at rest up to 3 at topSpeed.
				source.pitch = 1f + (2f * Mathf.Abs(relativeVelocity.z / (Time.fixedDeltaTime * topSpeed)));
			}
			// Advances 50 degrees each step plus the speed fraction, wrapped into 0–360.
			engineRot = Mathf.Repeat(engineRot + 50f + Mathf.Abs(relativeVelocity.z / (Time.fixedDeltaTime * topSpeed)), 360f);
			foreach (GameObject engine in engines)
			{
				engine.SendMessage("OnLinkedRotation", engineRot, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Spawns a temporary 3D source at the car's position and destroys it after the clip length, so
	/// overlapping calls do not cut each other off.
	/// </summary>
	void PlayOneShot(AudioClip clip)
    {
		GameObject go = new GameObject("Engine rev sound");
		AudioSource source = go.AddComponent<AudioSource>();
		go.transform.position = transform.position;
		source.playOnAwake = false;
		source.clip = clip;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.spatialBlend = 1;
		source.Play();
		Destroy(go, clip.length);
    }
}
