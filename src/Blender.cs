/*
 * Spins a blade while the linked knob reports more than 30 degrees through OnLinkedRotation, which
 * sets on and speed and plays a knob click and a looping motor sound. Update turns the blade at
 * speed; once off, it slows by a quarter of speed per second until it stops. Disassembly switches
 * this blade and jarBlade off for good via canOn and makes the knob a part pulled out along -Z.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/Blender")]
public class Blender : MonoBehaviour {

	public bool on = false;
	public bool canOn = true;
	
	public float speed = 200;
	public Vector3 linkedRotationDirection;

	public AudioClip onSoundClip;
	public AudioClip motorSoundClip;

	public Blender jarBlade;
	public Disassemble knob;
	
	private Disassemble dis;
	private AudioSource motorAudioSrc;
	/// <summary>
	/// Current spin rate, used to coast down after switching off.
	/// </summary>
	private float velocity = 0;
	
	// Use this for initialization
	protected void Start () {
		dis = GetComponent<Disassemble>();
		
		if(motorSoundClip) {
			GameObject go = new GameObject("Blender sound");
			motorAudioSrc = go.AddComponent<AudioSource>();
			go.transform.position = transform.position;
			motorAudioSrc.playOnAwake = false;
			motorAudioSrc.loop = true;
			motorAudioSrc.clip = motorSoundClip;
			motorAudioSrc.rolloffMode = AudioRolloffMode.Linear;
			motorAudioSrc.spatialBlend = 1;
		}
	}
	
	// Update is called once per frame
	protected void Update () {
		// A disassembled blender that is not exploded stops turning where it is.
		if(dis && dis.GetDisassembleState()==DisassembleState.Disassembled && !dis.isExploded)
			return;
		// Rotation initiates from knob
		if(on)
		{
			transform.Rotate(speed * linkedRotationDirection * Time.deltaTime);
			velocity = speed;
		}
		// Slows down to a stop when off
		else if(velocity > 0)
		{
			transform.Rotate(velocity * linkedRotationDirection * Time.deltaTime);
			// At speed 200 the blade loses 50 per second, so coasting from full takes 4 seconds.
			velocity -= 0.25f * speed * Time.deltaTime;
			if(velocity < 0)
				velocity = 0;
		}
	}
	
	public IEnumerator OnLinkedRotation(float angle)
	{
		if(!canOn)
			yield break;
		//adjust to greater than 0 as your needs (small vals not be detected)
		if(Mathf.Abs(angle) > 30)
		{
			// Knob angle maps linearly to speed: 40 degrees gives 275, and 60 gives 425.
			speed = 7.5f * Mathf.Abs(angle) - 25f;	// convert from degrees to speed internally for rotation
			
			// On the first switch-on, with a click clip set, the click plays and the motor loop
			// starts a quarter second later.
			if(onSoundClip && !on) {
				on = true;
				GameObject go = new GameObject("Blender Knob sound");
				AudioSource audiosrc = go.AddComponent<AudioSource>();
				go.transform.position = transform.position;
				
				audiosrc.playOnAwake = false;
				
				audiosrc.clip = onSoundClip;
				audiosrc.spatialBlend = 1;
				audiosrc.Play();
				
				Destroy(go, audiosrc.clip.length);
				
				if(motorAudioSrc) {
					motorAudioSrc.pitch = speed/400;
					yield return new WaitForSeconds(0.25f);
					motorAudioSrc.Play();
				}
			}
			if(motorAudioSrc) {
				// Pitch follows the angle: 0.5 at 30 degrees and 0.5625 at 60.
				motorAudioSrc.pitch = 0.0020833334f * Mathf.Abs(angle) + 0.4375f;
			}
			on = true;
		}
		else if(on)
		{
			on = false;
			if(onSoundClip) {
				GameObject go = new GameObject("Blender Knob sound");
				AudioSource audiosrc = go.AddComponent<AudioSource>();
				go.transform.position = transform.position;
				
				audiosrc.playOnAwake = false;
				
				audiosrc.clip = onSoundClip;
				audiosrc.spatialBlend = 1;
				audiosrc.Play();
				
				Destroy(go, audiosrc.clip.length);
				
				if(motorAudioSrc) {
					yield return new WaitForSeconds(0.25f);
					motorAudioSrc.Pause();
				}
			}
		}
	}
	
	private void Off() {
		StartCoroutine(OnLinkedRotation(0));
		// The coroutine runs up to its first yield before canOn is cleared, so angle 0 still
		// switches the blade off.
		canOn = false;
	}
	
	public void OnLinkedDisassemble(DisassembleState distate) {
		if(distate == DisassembleState.Disassembled) {
			Off();
			if(jarBlade) {
				jarBlade.Off();
			}
			if(knob) {
				knob.rotationDirection = Vector3.zero;
				knob.rotationMandatory = false;
				knob.rotationAngle = 0;
				knob.disassembleOnExceedConstraint = true;
				
				knob.constrainDirection = new Vector3(0,0,-1);
				knob.constrainDistance = 0.5f;
				knob.constrainMandatory = true;
			}
		}
	}
}
