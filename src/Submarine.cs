using UnityEngine;

// Turns an object into a submarine
[AddComponentMenu("Objects/Submarine")]
public class Submarine : MonoBehaviour
{
	// which objects to turn and how to rotate them
	[System.Serializable]
	public class Propeller
	{
		public Disassemble propeller;
		public Vector3 rotateDirection;
	}
	
	// the left propeller mechanism of the submarine
	public Propeller leftPropeller;
	// the right propeller mechanism of the submarine
	public Propeller rightPropeller;
	// the rudder that gets turned when going left or right
	public Disassemble rudder;
	// which direction the submarine and propellers will face (forward-facing is negative-x)
	public Vector3 forwardDirection;
	
	// an array of objects that must not be broken for the submarine to turn on
	public Disassemble[] prerequisites;
	// which direction is 'up' on the submarine's body
	public Vector3 boatUpAxis;
	// the 'steering wheel' object to turn when going left or right
	public GameObject steering;
	// the left throttle object to turn when going left or right
	public GameObject leftThrottleObj;
	// the right throttle object to turn when going left or right
	public GameObject rightThrottleObj;
	// an array of plane objects to turn when diving or ascending
	public GameObject[] divingPlanes;
	// the submarine will cycle through this array of torpedo launchers and attempt to fire each time
	public GameObject[] torpedoTubes;
	// the submarine will cycle through this array of torpedo door objects as torpedoes are fired
	public GameObject[] torpedoDoors;
	// the sound that plays for when a torpedo door is opened
	public AudioClip torpedoDoorSound;
	
	// the water fog to remove sub colliders from if the submarine is broken
	public WaterFog waterFog;
	// an array of bubble objects to activate if the submarine is broken
	public GameObject[] bubbles;
	// a sound that plays if the submarine is broken
	public AudioClip metalGroanSound;
	// a sound that plays if the submarine is broken
	public AudioClip sinkingSound;
	
	// the minimum depth that the submarine can dive to
	public float minDepth;
	// the maximum depth that the submarine can rise to
	public float maxDepth;
	
	// if the submarine can be turned on; becomes false if all the propellers are broken or if a listed 'prerequisite' is broken
	public bool canOn = true;
	
	// the current rotation angle of the steering wheel object
	private float steer = 0;
	// the current rotation angle of the left throttle knob
	private float leftThrottle = 0; //120/-120 is max
	// the current rotation angle of the right throttle knob
	private float rightThrottle = 0; //120/-120 is max
	// the current rotation angle of the diving plane objects
	private float dive = 0; //500/-500 is max
	// how fast the diving planes will rotate when 'ascend' or 'descend' keys are pressed
	public float diveRate = 500f;
	// used to check if the submarine is in an upright position, because it will not dive when it's upside down
	private bool isGrounded;
	
	private float ascentArrow; //timer to keep track of arrow
	private float descentArrow; //timer to keep track of arrow
	
	private int torpedoIdx; //index of current torpedo torpedo launcher
	private float torpedoDoorAngle; //angle of door when shooting torpedo
	private int torpedoDoorState = 0; //0 closed, 1 opening, 2 opened, -1 closing
	
	void Start()
	{
	}
	
	// when activated, steers submarine to the right
	public void OnRightArrow(float deltatime)
	{
		if (deltatime > 0.0f && Mathf.Abs(steer+5.0f*deltatime) < 360) {
			steer += 5.0f*deltatime;
			steering.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
			rudder.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
		}
		HandleThrottle(deltatime, -deltatime);
	}
	
	// when activated, steers submarine to the left
	public void OnLeftArrow(float deltatime)
	{
		if (deltatime > 0.0f) {
			if (Mathf.Abs(steer-5.0f*deltatime) < 360) {
				steer -= 5.0f*deltatime;
				steering.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
				rudder.SendMessage("OnLinkedRotation", steer, SendMessageOptions.DontRequireReceiver);
			}
			HandleThrottle(-deltatime, deltatime);
		}
	}
	
	// when activated, moves the submarine forward
	public void OnForwardArrow(float deltatime)
	{
		if (deltatime > 0.0f) {
			HandleThrottle(deltatime, deltatime);
		}
	}
	
	// when activated, moves the submarine backward
	public void OnBackArrow(float deltatime)
	{
		if (deltatime > 0.0f) {
			HandleThrottle(-deltatime, -deltatime);
		}
	}
	
	// when activated, rotates the submarine's diving planes up in order to ascend
	public void OnAscentArrow(float deltatime)
	{
		ascentArrow = deltatime;
		if (deltatime > 0.0f) {
			if (dive > -diveRate) {
				dive -= 10.0f*deltatime;
			}
			foreach (GameObject divePlane in divingPlanes)
			{
				if (divePlane)
					divePlane.SendMessage("OnLinkedRotation", dive, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	// when activated, rotates the submarine's diving planes down in order to descend
	public void OnDescentArrow(float deltatime)
	{
		descentArrow = deltatime;
		if (deltatime > 0.0f) {
			if (dive < diveRate) {
				dive += 10.0f*deltatime;
			}
			foreach (GameObject divePlane in divingPlanes)
			{
				if (divePlane)
					divePlane.SendMessage("OnLinkedRotation", dive, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	// when activated, sends a message that the steering wheel is being rotated
	public void OnSteeringRotation(float angle)
	{
		if (!canOn)
			return;
		
		steer = angle;
		leftThrottle = Mathf.Clamp(-angle, -120, 120);
		rightThrottle = Mathf.Clamp(angle, -120, 120);
	}
	
	// when activated, sends a message that the diving planes are being rotated
	public void OnDivingRotation(float angle)
	{
		if (!canOn)
			return;
		
		dive = Mathf.Clamp(33.0f*angle, -diveRate, diveRate);
		foreach (GameObject divePlane in divingPlanes)
		{
			if (divePlane)
				divePlane.SendMessage("OnLinkedRotation", dive, SendMessageOptions.DontRequireReceiver);
			
		}
	}
	
	// a helper function that changes the rotation angle of the left and right throttle knobs
	private void HandleThrottle(float deltaleft, float deltaright)
	{
		if (Mathf.Abs(leftThrottle+5.0f*deltaleft) < 120) {
			leftThrottle += 5.0f*deltaleft;
		}
		if (Mathf.Abs(rightThrottle+5.0f*deltaright) < 120) {
			rightThrottle += 5.0f*deltaright;
		}
	}
	
	// when activated, sends a message that the left throttle knob is being rotated
	public void OnLeftThrottleRotation(float angle)
	{
		if (!canOn)
			return;
		
		leftThrottle = angle;
	}
	
	// when activated, sends a message that the right throttle knob is being rotated
	public void OnRightThrottleRotation(float angle)
	{
		if (!canOn)
			return;
		
		rightThrottle = angle;
	}
	
	// when activated, commands the submarine to try and fire a torpedo
	public void OnFireTorpedo()
	{
		if (torpedoIdx == torpedoTubes.Length) {
			torpedoIdx = 0;
		}
		
		//find the next non-null, non-broken tube
		while (torpedoIdx < torpedoTubes.Length && (torpedoTubes[torpedoIdx] == null || torpedoTubes[torpedoIdx].GetComponent<Disassemble>().GetDisassembleState() == DisassembleState.Disassembled)) {
			torpedoIdx++;
		}
		if (torpedoIdx == torpedoTubes.Length) {
			return;
		}
		
		//if the door exists, and we're not in the middle of firing:
		if (torpedoDoors[torpedoIdx] && torpedoDoorState == 0) {
			torpedoDoorState = 1;
			torpedoDoors[torpedoIdx].GetComponent<Collider>().enabled = false;
			if (torpedoDoorSound) {
				GetComponent<AudioSource>().PlayOneShot(torpedoDoorSound);
			}
		}
	}
	
	// when activated (usually by a broken subcomponent), alters the submarine to behave like a sunken, disabled submarine
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if (distate == DisassembleState.Disassembled) {
			
			//remove the ocean; we should be stuck now:
			waterFog.ClearSubColliders();
			
			//remove any world buoyancy:
			GetComponent<Buoyancy>().enabled = false;
			
			//add a rigidbody:
			if (GetComponent<Rigidbody>() == null) {
				PrepRigidbody prep = GetComponent<PrepRigidbody>();
				if (prep != null) {
					prep.CreateRigidbody();
				}
			}
			
			//start bubbles:
			foreach (GameObject b in bubbles) {
				b.SetActive(true);
			}
			
			if (metalGroanSound) {
				PlayOneShot(metalGroanSound);
			}
			
			if (sinkingSound) {
				PlayOneShot(sinkingSound);
			}
			
			canOn = false;
			if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) {
				GetComponent<AudioSource>().Stop();
			}
		}
	}
	
	// when activated, stops the submarine entirely; used if it can't be turned on for some reason
	// (note that it also removes the rigidbody, unlike the OnLinkedDisassemble function)
	public void Stop()
	{
		canOn = false;
		if (GetComponent<AudioSource>() && GetComponent<AudioSource>().isPlaying) {
			GetComponent<AudioSource>().Stop();
		}
		if (GetComponent<Rigidbody>()) {
			Destroy(GetComponent<Rigidbody>());
		}
	}
	
	// runs at a constant rate; determines how the submarine actually moves and behaves over time
	void FixedUpdate()
	{
		if (!canOn)
			return;
		
		canOn = (leftPropeller != null && leftPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled)
				|| (rightPropeller != null && rightPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled);
		
		foreach(Disassemble obj in prerequisites)
		{
			if (obj.GetDisassembleState() == DisassembleState.Disassembled) {
				canOn = false;
				break;
			}
		}
		
		if (Vector3.Dot(transform.TransformDirection(boatUpAxis), Vector3.up) > 0.5f) {
			isGrounded = true;
		}
		else {
			isGrounded = false;
		}
		
		if (!canOn) {
			Stop();
			return;
		}
		
		//disable propeller colliders while the throttle is active
		if (rightThrottle != 0.0f || leftThrottle != 0.0f) {
			if (leftPropeller != null)
			{
				Collider[] lcols = leftPropeller.propeller.gameObject.GetComponentsInChildren<Collider>();
				foreach(Collider c in lcols) {
					c.enabled = false;
				}
			}
			
			if (rightPropeller != null)
			{
				Collider[] rcols = rightPropeller.propeller.gameObject.GetComponentsInChildren<Collider>();
				foreach(Collider c in rcols) {
					c.enabled = false;
				}
			}
		}
		
		if (descentArrow != 0.0f || ascentArrow != 0.0f) {
			foreach (GameObject divePlane in divingPlanes)
			{
				if (divePlane)
					divePlane.GetComponent<Collider>().enabled = false;
			}
		}
		else {
			foreach (GameObject divePlane in divingPlanes)
			{
				if (divePlane)
					divePlane.GetComponent<Collider>().enabled = true;
			}
		}
		
		
		if (torpedoDoorState != 0) {
			if (torpedoDoors[torpedoIdx]) {
				torpedoDoors[torpedoIdx].SendMessage("OnLinkedRotation", torpedoDoorAngle, SendMessageOptions.DontRequireReceiver);
			}
			torpedoDoorAngle += torpedoDoorState * Time.deltaTime;
			torpedoDoorAngle = Mathf.Clamp(torpedoDoorAngle, 0.0f, 1.0f);
			if (torpedoDoorState == 1 && torpedoDoorAngle == 1.0f) {
				if (torpedoTubes[torpedoIdx]) {
					torpedoTubes[torpedoIdx].SendMessage("OnBomb", SendMessageOptions.DontRequireReceiver);
				}
				torpedoDoorState = -1;
				if (torpedoDoorSound) {
					GetComponent<AudioSource>().PlayOneShot(torpedoDoorSound);
				}
			}
			if (torpedoDoorState == -1 && torpedoDoorAngle == 0.0f) {
				torpedoDoorState = 0;
				if (torpedoDoors[torpedoIdx]) {
					torpedoDoors[torpedoIdx].GetComponent<Collider>().enabled = true;
				}
				++torpedoIdx;
			}
		}
		
		
		//move submarine forward/backward, and rotate propellers
		if (forwardDirection != Vector3.zero) {
			if (Mathf.Abs(leftThrottle) > 0.0f || Mathf.Abs(rightThrottle) > 0.0f || Mathf.Abs(dive) > 0.0f) {
				Rigidbody rb = GetComponent<Rigidbody>();
				if (rb == null) {
					PrepRigidbody prep = GetComponent<PrepRigidbody>();
					if (prep == null) {
						return;
					}
					rb = prep.CreateRigidbody();
				}
				
				//dragging or not, wait for the first drag/drop to create a rigidbody; before then, we don't need one anyway
				if (rb.isKinematic == false) {
					
					if (isGrounded) {
						//forward throttle movement
						if (Mathf.Abs(leftThrottle) > 0.0f) {
							rb.AddForceAtPosition(transform.TransformDirection(leftThrottle*forwardDirection)*Time.deltaTime, rb.worldCenterOfMass);
						}
						
						//rudder turning
						if (Mathf.Abs(leftThrottle) > 0.0f || Mathf.Abs(rightThrottle) > 0.0f) {
							rb.AddForceAtPosition(rudder.transform.TransformDirection((Mathf.Abs(leftThrottle)+Mathf.Abs(rightThrottle))/8.0f*forwardDirection)*Time.deltaTime, rudder.transform.position);
							Debug.DrawLine(rudder.transform.position, rudder.transform.position+rudder.transform.TransformDirection(forwardDirection.normalized), Color.green);
						}
						
						//diving planes
						if (Mathf.Abs(dive) > 0.0f) {
							if (dive > 0.0f) {
								if (transform.position.y <= maxDepth) {
									dive = 0.0f;
								}
							}
							if (dive < 0.0f) {
								if (transform.position.y >= minDepth) {
									dive = 0.0f;
								}
							}
							if (dive > 0.0f) {
								rb.AddForceAtPosition(-5.0f*dive*boatUpAxis*Time.deltaTime, rb.worldCenterOfMass);
							}
						}
					}
					
					//propellers
					if (Mathf.Abs(leftThrottle) > 0.0f || Mathf.Abs(rightThrottle) > 0.0f) {
						if (leftPropeller != null && leftPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled)
						{
							leftPropeller.propeller.gameObject.transform.Rotate(leftPropeller.rotateDirection, 0.1f*leftThrottle);
						}
						if (rightPropeller != null && rightPropeller.propeller.GetDisassembleState() == DisassembleState.Assembled)
						{
							rightPropeller.propeller.gameObject.transform.Rotate(rightPropeller.rotateDirection, 0.1f*rightThrottle);
						}
					}
				}
				
				if (GetComponent<AudioSource>() && !GetComponent<AudioSource>().isPlaying) {
					GetComponent<AudioSource>().Play();
				}
			}
		}
	}
	
	private void PlayOneShot(AudioClip clip)
	{
		GameObject tempgo = new GameObject("Submarine sound");
		AudioSource tempSource = tempgo.AddComponent<AudioSource>();
		tempgo.transform.SetParent(transform, false);
		
		tempSource.playOnAwake = false;
		tempSource.clip = clip;
		tempSource.rolloffMode = AudioRolloffMode.Linear;
		tempSource.spatialBlend = 1;
		tempSource.Play();
		
		Destroy(tempgo,clip.length);
	}
}
