/*
 * Runs a claw machine. Arrow keys and joystick tilt set direction values, and Update adds them
 * into clamped trolley X and Y positions that go out as OnLinkedMovement messages. OnGrab and
 * OnRetract, toggled by OnLinkedTouch, set target rope and claw-opening values. Update eases the
 * rope joints' linear limits and the claw triangle toward these targets each frame. Trigger
 * callbacks track a candidate rigidbody, which a retract attaches with a FixedJoint when it lies
 * inside grabCollider. Disassembly callbacks switch off the whole machine or single axes.
 */
using System;
using UnityEngine;

[AddComponentMenu("Objects/Claw Machine")]
public class ClawMachine : MonoBehaviour
{
	public GameObject trolleyBracket;
	public GameObject trolleyGantry;
	public GameObject stringRope;
	public GameObject clawBody;
	public GameObject clawTriangle;
	public Collider grabCollider;
	public GameObject joystick;
	
	public bool canOn = true;
	public bool isOn = true;
	
	/// <summary>
	/// trolleyX is clamped to leftLimit..rightLimit and trolleyY to backLimit..forwardLimit in
	/// Update.
	/// </summary>
	public float leftLimit;
	public float rightLimit;
	public float forwardLimit;
	public float backLimit;
	public bool disableClaw;
	public bool disableX;
	public bool disableY;
	
	public GameObject[] xListeners;
	public GameObject[] yListeners;
	public GameObject[] stringMotorListeners;
	
	public AudioClip stringMotorSound;
	
	/// <summary>
	/// Keyboard direction, one of −1, 0 or 1 per axis.
	/// </summary>
	private float leftRight = 0f;
	private float trolleyX = 0f;
	private float trolleyY = 0f;
	private float forwardBack = 0f;
	
	private float joyLeftRight = 0f;
	private float joyForwardBack = 0f;
	
	private float trolleySpeed = 0.5f;
	
	/// <summary>
	/// Target lowering of the claw triangle; it also tells OnLinkedTouch whether the next touch
	/// grabs or retracts.
	/// </summary>
	private float clawOpening = 0f;
	
	private Vector3 clawStartPos;
	private Vector3 triangleStartPos;
	
	private GameObject grabbedObject;
	
	/// <summary>
	/// Target rope length limit: 0.15 while lowered, 0 while retracted.
	/// </summary>
	private SoftJointLimit springLimit = new SoftJointLimit();
	
	void Start ()
	{
		clawStartPos = clawBody.transform.position - trolleyBracket.transform.position;
		triangleStartPos = clawTriangle.transform.localPosition;
	}
	
	public void OnLeftArrow(float deltatime)
	{
		if(canOn && isOn && !disableX)
		{
			if(deltatime > 0f)
			{
				leftRight = -1f;
			}
			else if(leftRight != 1f)
			{
				leftRight = 0f;
			}
		}
	}
	public void OnRightArrow(float deltatime)
	{
		if(canOn && isOn && !disableX)
		{
			if(deltatime > 0f)
			{
				leftRight = 1f;
			}
			else if(leftRight != -1f)
			{
				leftRight = 0f;
			}
		}
	}
	public void OnForwardArrow(float deltatime)
	{
		if(canOn && isOn && !disableY)
		{
			if(deltatime > 0f)
			{
				forwardBack = 1f;
			}
			else if(forwardBack != -1f)
			{
				forwardBack = 0f;
			}
		}
	}
	public void OnBackArrow(float deltatime)
	{
		if(canOn && isOn && !disableY)
		{
			if(deltatime > 0f)
			{
				forwardBack = -1f;
			}
			else if(forwardBack != 1f)
			{
				forwardBack = 0f;
			}
		}
	}
	
	public void OnGrab()
	{
		if(canOn && isOn && !disableClaw && stringRope != null)
		{
			// Lowers the rope and opens the claw fully.
			springLimit.limit = 0.15f;
			clawOpening = clawTriangle.GetComponent<Disassemble>().constrainDistance;
			
			// Removing the joint drops anything held before the claw descends.
			FixedJoint fixedJoint = clawBody.GetComponent<FixedJoint>();
			if(fixedJoint)
			{
				Destroy(fixedJoint);
			}
			
			//PlayOneShot
			PlayOneShot(stringMotorSound);
		}
	}
	public void OnRetract()
	{
		if(canOn && isOn && !disableClaw && stringRope != null)
		{
			springLimit.limit = 0f;
			clawOpening = 0f;
			
			if(grabbedObject)
			{
				// Attaches only when the candidate's pivot lies inside grabCollider's bounds; the
				// claw then closes halfway, for example 0.04 becomes 0.02.
				if(grabCollider.bounds.Contains( grabbedObject.transform.position ))
				{
					FixedJoint fixedJoint = clawBody.GetComponent<FixedJoint>();
					if(fixedJoint == null)
					{
						fixedJoint = clawBody.AddComponent<FixedJoint>();
					}
					fixedJoint.connectedBody = grabbedObject.GetComponent<Rigidbody>();
					
					clawOpening = clawTriangle.GetComponent<Disassemble>().constrainDistance/2;
				}
			}
			
			//PlayOneShot
			PlayOneShot(stringMotorSound);
		}
	}
	public void OnGrabEnter( Collider other )
	{
		// Only rigidbodies can be grabbed; the latest one to enter replaces the previous one.
		if(other.gameObject.GetComponent<Rigidbody>())
		{
			grabbedObject = other.gameObject;
		}
	}
	public void OnGrabExit( Collider other )
	{
		if(other.gameObject == grabbedObject)
		{
			grabbedObject = null;
		}
	}
	
	public void OnLinkedRotationFree(Quaternion angle)
	{
		if(canOn && isOn)
		{
			// Reads the joystick's own transform rather than the argument; euler angles of 0–360
			// become −180–180, so 350 becomes −10.
			float realRotX = joystick.transform.localEulerAngles.x;
			float realRotZ = joystick.transform.localEulerAngles.z;
			if(realRotX > 180)
			{
				realRotX -= 360f;
			}
			if(realRotZ > 180)
			{
				realRotZ -= 360f;
			}
			
			// A dead zone of half rotationAngle; past it, the clamp to ±1 gives full speed for any
			// tilt of one degree or more.
			if(Mathf.Abs(realRotX) > joystick.GetComponent<Disassemble>().rotationAngle/2f)
			{
				joyForwardBack = Mathf.Clamp(realRotX, -1, 1);
			}
			else
			{
				joyForwardBack = 0;
			}
			if(Mathf.Abs(realRotZ) > joystick.GetComponent<Disassemble>().rotationAngle/2f)
			{
				joyLeftRight = Mathf.Clamp(-realRotZ, -1, 1);
			}
			else
			{
				joyLeftRight = 0;
			}
			
			if(disableX)
			{
				joyLeftRight = 0;
			}
			if(disableY)
			{
				joyForwardBack = 0;
			}
		}
	}
	public void OnDragStop()
	{
		// Recenters the joystick after a drag unless it has been taken off.
		if(joystick && !joystick.GetComponent<Disassemble>().GetDisassembled())
		{
			joystick.transform.localEulerAngles = Vector3.zero;
			joyLeftRight = joyForwardBack = 0f;
		}
	}
	public void OnLinkedTouch(bool isOn)
	{
		if(clawOpening > 0f)
		{
			OnRetract();
		}
		else
		{
			OnGrab();
		}
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if(distate == DisassembleState.Disassembled)
		{
			// Nothing in this class sets these back to true.
			canOn = false;
			isOn = false;
		}
	}
	public void OnDisableXMovement(DisassembleState distate)
	{
		if(distate == DisassembleState.Disassembled)
		{
			disableX = true;
		}
	}
	public void OnDisableYMovement(DisassembleState distate)
	{
		if(distate == DisassembleState.Disassembled)
		{
			disableY = true;
		}
	}
	public void OnDisableClaw(DisassembleState distate)
	{
		if(distate == DisassembleState.Disassembled)
		{
			disableClaw = true;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isOn)
		{
			trolleyX += trolleySpeed * Time.deltaTime * leftRight;
			trolleyY += trolleySpeed * Time.deltaTime * forwardBack;
			// Keyboard and joystick add together; both at full tilt move 0.5 × dt × 2 per frame.
			trolleyX += trolleySpeed * Time.deltaTime * joyLeftRight;
			trolleyY += trolleySpeed * Time.deltaTime * joyForwardBack;
			trolleyX = Mathf.Clamp(trolleyX, leftLimit, rightLimit);
			trolleyY = Mathf.Clamp(trolleyY, backLimit, forwardLimit);
			if(trolleyBracket)
			{
				trolleyBracket.SendMessage("OnLinkedMovement", trolleyX, SendMessageOptions.DontRequireReceiver);
			}
			if(trolleyGantry)
			{
				trolleyGantry.SendMessage("OnLinkedMovement", trolleyY, SendMessageOptions.DontRequireReceiver);
			}
			foreach (GameObject xListener in xListeners)
			{
				if(xListener)
				{
					xListener.SendMessage("OnLinkedMovement", trolleyX, SendMessageOptions.DontRequireReceiver);
				}
			}
			foreach (GameObject yListener in yListeners)
			{
				if(yListener)
				{
					yListener.SendMessage("OnLinkedMovement", trolleyY, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			if(leftRight != 0f || forwardBack != 0f || joyLeftRight != 0f || joyForwardBack != 0f)
			{
				// The motor loop needs an AudioSource on this object.
				if(!GetComponent<AudioSource>().isPlaying)
				{
					GetComponent<AudioSource>().Play();
				}
			}
			else
			{
				if(GetComponent<AudioSource>().isPlaying)
				{
					GetComponent<AudioSource>().Stop();
				}
			}
			
			//sends linked limit to anything that has a joint
			ConfigurableJoint[] joints = stringRope ? stringRope.GetComponentsInChildren<ConfigurableJoint>() : new ConfigurableJoint[0];
			foreach (ConfigurableJoint joint in joints )
			{
				if(joint)
				{
					SoftJointLimit limit = joint.linearLimit;
					// The limit moves 0.05 units per second, so going from 0 to 0.15 takes 3
					// seconds.
					limit.limit = Mathf.MoveTowards(limit.limit, springLimit.limit, 0.05f * Time.deltaTime);
					joint.linearLimit = limit;
				}
			}
			
			//claw triangle animation
			if(!clawTriangle.GetComponent<Disassemble>().GetDisassembled())
			{
				Vector3 triangleCurPos = clawTriangle.transform.localPosition;
				// The triangle slides 0.01 units per second toward its start height minus
				// clawOpening.
				triangleCurPos.y = Mathf.MoveTowards(triangleCurPos.y, triangleStartPos.y - clawOpening, 0.01f * Time.deltaTime);
				clawTriangle.transform.localPosition = triangleCurPos;
				//linked rotation/movement code
				foreach(GameObject listener in clawTriangle.GetComponent<Disassemble>().listeners)
				{
					if(listener)
					{
						// Listeners receive how far the triangle has dropped from its start
						// height.
						listener.SendMessage("OnLinkedMovement", triangleStartPos.y - triangleCurPos.y, SendMessageOptions.DontRequireReceiver);
					}
				}
				
				foreach (GameObject listener in stringMotorListeners)
				{
					if(listener)
					{
						listener.SendMessage("OnLinkedRotation", triangleStartPos.y - triangleCurPos.y, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	void PlayOneShot(AudioClip clip)
    {
		GameObject go = new GameObject("String motor sound");
		AudioSource source = go.AddComponent<AudioSource>();
		// Parented to the machine so the sound follows it.
		go.transform.SetParent(transform, false);
		source.playOnAwake = false;
		source.clip = clip;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.spatialBlend = 1;
		source.Play();
		Destroy(go, clip.length);
    }
}
