using UnityEngine;

// Turns an object into a tank
[AddComponentMenu("Objects/Tank")]
public class Tank : MonoBehaviour
{
	// which wheel objects to turn and how to rotate them
	[System.Serializable]
	public class TankWheel
	{
		public Disassemble wheel;
		public Vector3 rotateDirection;
		public float radius = 0.0f;
		public bool isDriveWheel;
		public bool isTrack;
		//while driving, this value will update the shader position setting. the shader will need to move the texture using this value, wrapping at 1.0
		public float totalTrackDist = 0.0f;
		public Vector3 leftOrRight = Vector3.left;
	}
		
	// an object that represents the main body of the tank, which a 'CollisionSound' may be placed on
	public GameObject tankBody;
	// the tank's wheels, which must include at least one 'drive wheel'
	public TankWheel[] wheels;
	
	// the maximum speed of the tank
	public float topSpeed;
	// which direction is 'forward' on the tank's body
	public Vector3 forwardDirection;
	// how quickly to turn left/right (the longer the tank keeps turning, the quicker it will turn)
	public float steerMultiplier;
	
	// an array of objects that must not be broken for the tank to turn on
	public Disassemble[] prerequisites;
	// which direction is 'up' on the tank's body
	public Vector3 carUpAxis;
	// the 'steering wheel' object to turn when going left or right
	public GameObject steering;
	
	// the tank launcher mechanism
	public GameObject gunAnimator;
	// the particle effect that plays when the tank fires
	public GameObject gunExplosion;
	// the sound that plays when the tank fires
	public AudioClip gunSound;
	// a sound that plays shortly after the tank fires
	public AudioSource loadingSound;
	// a loop sound to play while tank is moving
	public AudioSource engineSound;
	// if any of these are broken, the tank can't fire the weapon
	public Disassemble[] gunPrerequisites;
	// the tank projectile to fire from the launcher
	public GameObject projectilePrefab;
	// a collider on the player's own body (e.g. the shack). If the tank hits this, the suicide achievement is triggered
	public Collider shackCollider;
	
	// if the tank can be turned on; becomes false if none of the wheels function properly, or if a 'prerequisite' object is broken or disassembled
	public bool canOn = true;
	// how quickly the tank will ramp up to its top speed as it pushes forward
	public float accelerationMultiplier = 1.0f;
	// how slowly the tank turns
	public float turnRadiusMultiplier = 1.0f;
	// how quickly the tank turns
	public float turnSpeedMultiplier = 1.0f;
	// how quickly the tank will slow over time after the 'forward'/'back' input is released.
	public float dragMultiplier = 0.01f;
	// the amount of force with which the tank hull 'recoils' after the launcher fires
	public float recoilForce = 5;
	// whether the tank wheels should rotate at all
	public bool rotateWheels = true;
	
	// how quickly and in which direction the tank's steering is building up over time
	private float steer = 0.0f;
	// a sped-up version of 'steer' that updates immediately, for faster tank bends
	private float tempSteer = 0.0f;
	// the current acceleration
	private float acceleration = 0.0f;
	// if the tank is actually touching the ground (based on its current rotation; can't drive upside down)
	private bool isGrounded = true;
	// relative velocity based on body rotation, for figuring out wheel rotation speeds
	private Vector3 relativeVelocity = Vector3.zero;
	// how long to push forward by
	private float forwardTime = 0.0f;
	// how long to push backward by
	private float backTime = 0.0f;
	// if the tank is currently firing
	private bool isFiring = false;
	// if the tank would like to fire
	private bool fireButton = false;
	
	// if we've already triggered the 'turtle tank' achievement
	private bool turtleAchievement = false;
	
	void Start ()
	{
	}
	
	// when activated, makes the tank begin to turn right
	public void OnRightArrow (float deltatime)
	{
		//"steering" will call OnSteeringRotation to update the tank's actual angle.
		//tempSteer is just used for now, to get bidirectional with simple angles, even when driving backward
		if (deltatime > 0.0f) {
			tempSteer = 1.0f;
			steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
		} else {
			if (tempSteer != -1.0f) {
				tempSteer = 0.0f;
			}
		}
	}
	
	// when activated, makes the tank begin to turn left
	public void OnLeftArrow (float deltatime)
	{
		if (deltatime > 0.0f) {
			tempSteer = -1.0f;
			steering.SendMessage("OnLinkedRotation", tempSteer, SendMessageOptions.DontRequireReceiver);
		} else {
			if (tempSteer != 1.0f) {
				tempSteer = 0.0f;
			}
		}
	}
	
	// when activated, makes the tank drive forward
	public void OnForwardArrow (float deltatime)
	{
		if (!canOn)
			return;
		
		if (deltatime > 0.0f) {
			acceleration = accelerationMultiplier;
			if (steer == 0.0f)//kludge to make tank drive straight without steer value building up from "OnRightArrow()" and wanting to turn.
				steer = 0.001f;
		} else {
			if (backTime == 0.0f)
				acceleration = 0.0f;
		}
		forwardTime = deltatime;
	}
	
	// when activated, makes the tank drive backward (turning left or right will still be reversed, corresponding to standard car control)
	public void OnBackArrow(float deltatime)
	{
		if (!canOn)
			return;
		
		if (deltatime > 0.0f) {
			acceleration = -accelerationMultiplier;
			steer = steerMultiplier*tempSteer;
			if (steer == 0.0f)//kludge to make tank drive straight without steer value building up from "OnRightArrow()" and wanting to turn.
				steer = 0.001f;
		} else {
			if (forwardTime == 0.0f)
				acceleration = 0.0f;
		}
		backTime = deltatime;
	}
	
	// when activated, will try to fire the weapon
	public void OnFire(float fireTime)
	{
		fireButton = fireTime > 0;
	}
	
	// when activated, sends a message that the steering wheel is being rotated
	public void OnSteeringRotation(float angle)
	{
		if (!canOn)
			return;
		
		tempSteer = angle;
	}
	
	// when activated, sends a message that the steering wheel has stopped rotating
	public void OnSteeringDragStop()
	{
		if (!canOn)
			return;
		
		steer = steerMultiplier * tempSteer;
	}
	
	// executes in regular intervals, updated tank speed and positions
	void FixedUpdate()
	{
		canOn = false;
		//figure out if one of our tank drive wheels still functions, enabling driving if so
		foreach (TankWheel tw in wheels) {
			if (tw.isDriveWheel && tw.wheel.GetDisassembleState() == DisassembleState.Assembled)
			{
				canOn = true;
				break;
			}
		}
		
		CollisionSound collisionSound = tankBody.GetComponent<CollisionSound>();
		
		//turn off the driving system if any of the prerequisites are broken
		foreach (Disassemble d in prerequisites)
		{
			if (d.GetDisassembleState() == DisassembleState.Disassembled) {
				canOn = false;
				break;
			}
		}
		
		//detect if the tank should be flipped or functioning properly
		if (Vector3.Dot(tankBody.transform.TransformDirection(carUpAxis), Vector3.up) > 0.25f) {
			isGrounded = true;
			if (collisionSound) {
				collisionSound.enabled = false;
			}
		}
		else {
			isGrounded = false;
			if (collisionSound) {
				collisionSound.enabled = true;
			}
			if (!turtleAchievement)
			{
				AchievementManager.Instance.UnlockAchievement("TURTLETANK");
				turtleAchievement = true;
			}
		}
		
		if (!canOn) {
			if (engineSound && engineSound.isPlaying) {
				engineSound.Stop();
			}
			if (collisionSound) {
				collisionSound.enabled = true;
			}
		}
		
		//disable ground colliders if we're driving (special cases for wheels will have to be coded in individually);
		//this is to prevent ground collider friction from fighting forces of motion
		//the ground collider will return when acceleration stops and the tank stops moving
		if (tempSteer != 0.0f || forwardTime != 0.0f || backTime != 0.0f) {
			foreach (TankWheel tw in wheels) {
				if (!tw.isTrack && tw.wheel.GetDisassembleState() == DisassembleState.Assembled) {
					tw.wheel.gameObject.GetComponent<Collider>().enabled = false;
				}
			}
		}
		else {
			if (Mathf.Abs(relativeVelocity.z) < 0.005f) {
				foreach (TankWheel tw in wheels) {
					if (!tw.isTrack && !isFiring && tw.wheel.GetDisassembleState() == DisassembleState.Assembled) {
						tw.wheel.gameObject.GetComponent<Collider>().enabled = true;
					}
				}
			}
		}
		
		//move tank forward/backward, and rotate wheels
		if (canOn && forwardDirection != Vector3.zero) {
			
			Rigidbody rb = tankBody.GetComponent<Rigidbody>();
			if (rb == null) {
				PrepRigidbody prep = tankBody.GetComponent<PrepRigidbody>();
				if (prep == null) {
					return;
				}
				prep.CreateRigidbody();
			}
			
				if (isGrounded) {
					//determine tank body movement, accounting for x/z axis independence correctly (and ignoring y fighting gravity)
					relativeVelocity = tankBody.transform.InverseTransformDirection(tankBody.GetComponent<Rigidbody>().velocity);
					tankBody.GetComponent<Rigidbody>().AddRelativeForce(acceleration*forwardDirection);
					
					//turn tank left/right
					float turn = turnSpeedMultiplier*Mathf.Abs(tempSteer);
					tankBody.GetComponent<Rigidbody>().AddTorque ( Vector3.up*2.0f*turn*Mathf.Sign(tempSteer), ForceMode.Acceleration);
					
					//rotate wheels, and adjust their direction index in the shader when using tracks
					foreach (TankWheel tw in wheels) {
						if (tw.wheel.GetDisassembleState() == DisassembleState.Assembled) {
							//determine proper rotation direction for left/right wheels, depending on if tank is turning or not
							float dirLeft = 1.0f;
							float dirRight = 1.0f;
							if (tempSteer != 0.0f) {
								if (tempSteer == -1.0f) {
									dirLeft = -1.0f;
								}
								if (tempSteer == 1.0f) {
									dirRight = -1.0f;
								}
							}
							
							//ignore x movement for wheel rotations
							if (tw.isTrack) {//move a tiny bit even when standing still
								float dist = Mathf.Sign(forwardDirection.z)*(relativeVelocity.z*Time.fixedDeltaTime);
								//turning in place
								if (tempSteer != 0.0f && forwardTime == 0.0f && backTime == 0.0f) {
									dist = -0.1f;
								}
								if (tw.leftOrRight == Vector3.left) {
									dist *= dirLeft;
								}
								if (tw.leftOrRight == Vector3.right) {
									dist *= dirRight;
								}
								
								tw.totalTrackDist += dist;
								if (Mathf.Abs(dist) > 0.02f)
									tw.wheel.gameObject.SendMessage("OnLinkedRotation", tw.totalTrackDist, SendMessageOptions.DontRequireReceiver);
							} else {
								float rot = Mathf.Sign(forwardDirection.z)*(relativeVelocity.z*Time.fixedDeltaTime) / tw.radius * Mathf.Rad2Deg;
								//turning in place
								if (tempSteer != 0.0f && forwardTime == 0.0f && backTime == 0.0f)
									rot = 5.0f;
								if (tw.leftOrRight == Vector3.left)
									rot *= dirLeft;
								if (tw.leftOrRight == Vector3.right)
									rot *= dirRight;
								if (Mathf.Abs(rot) > 0.02f && rotateWheels) {
									tw.wheel.gameObject.transform.Rotate(tw.rotateDirection, rot);
								}
							}
						}
					}
				}
			
			//do wheel sound
			if (engineSound) {
				if (!engineSound.isPlaying) {
					if (tempSteer != 0.0f || (forwardTime != 0.0f || backTime != 0.0f) && Mathf.Abs(relativeVelocity.z) > 0.2f) {
						engineSound.Play();
					}
				}
				if (isGrounded && !tankBody.GetComponent<Disassemble>().IsDragging()) {
					engineSound.pitch = 0.5f + Mathf.Clamp(Mathf.Abs(relativeVelocity.z)/10.0f, 0.0f, 0.5f);
				}
			}
		}
		
		//handle tank weapon firing
		Animator gunAnimation = gunAnimator.GetComponent<Animator>();
		AnimatorStateInfo animInfo = gunAnimation.GetCurrentAnimatorStateInfo(0);
		//if just completed a firing animation cycle:
		if (isFiring && animInfo.IsName("Idle")) {
			isFiring = false;
			
			//really important for multiple animations!
			gunAnimation.enabled = false;
		}
		
		//check turret prerequisites (though most of them should ideally be in the prerequisites array)
		bool canFire = true;
		foreach (Disassemble d in gunPrerequisites) {
			if (d.GetDisassembleState() == DisassembleState.Disassembled) {
				canFire = false;
				break;
			}
		}
		
		if (canFire && !isFiring && fireButton) {
			//disable wheel colliders (for the duration of the gun animation) to prevent nasty physics problems
			foreach (TankWheel tw in wheels) {
				if (!tw.isTrack && tw.wheel.GetDisassembleState() == DisassembleState.Assembled) {
					tw.wheel.gameObject.GetComponent<Collider>().enabled = false;
				}
			}
			
			//perform the gun flash, sound, and projectile.
			gunAnimation.enabled = true;
			gunAnimation.Play("GunBarrelFire");
			GameObject gunFlash = Object.Instantiate(gunExplosion, gunExplosion.transform.position, gunExplosion.transform.rotation);
			gunFlash.SetActive(true);
			gunFlash.GetComponent<ParticleSystem>().Play();
			PlayOneShot(gunSound, gunExplosion.transform.position);
			loadingSound.PlayDelayed(0.5f);
			
			//apply recoil force to body of tank:
			tankBody.GetComponent<Rigidbody>().AddForceAtPosition(recoilForce*gunAnimator.gameObject.transform.TransformDirection(Vector3.forward), tankBody.transform.position, ForceMode.Impulse);
			
			isFiring = true;
			if (projectilePrefab) {
				GameObject missile = Object.Instantiate(projectilePrefab, projectilePrefab.transform.position, projectilePrefab.transform.rotation);
				//use the prefab's world scale as the projectile's initial scale
				missile.transform.localScale = projectilePrefab.transform.lossyScale;
				missile.SetActive(true);
				missile.SendMessage("OnLaunch");
				RaycastHit[] hits = Physics.RaycastAll(missile.transform.position, missile.transform.forward, 1000);
				foreach (RaycastHit hit in hits) {
					if (hit.collider == shackCollider) {
						if (shackCollider.bounds.Contains(Camera.main.transform.position)) {
							AchievementManager.Instance.UnlockAchievement("SUICIDE");
						}
						break;
					}
				}
			}
		}
		if (!canFire) {
			//stop the gun animation if it would fire while we're not allowed (e.g. broken gun turret)
			if (gunAnimation.enabled)
				gunAnimation.enabled = false;
		}
	}
	
	private void PlayOneShot(AudioClip clip, Vector3 position)
	{
		GameObject tempgo = new GameObject("Tank sound");
		AudioSource tempSource = tempgo.AddComponent<AudioSource>();
		tempgo.transform.position = position;
		
		tempSource.playOnAwake = false;
		tempSource.clip = clip;
		tempSource.rolloffMode = AudioRolloffMode.Linear;
		tempSource.spatialBlend = 1;
		tempSource.Play();
		
		Destroy(tempgo,clip.length);
	}
}
