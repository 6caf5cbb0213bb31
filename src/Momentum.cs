/*
 * Keeps a dragged part spinning after release and slows it to a stop. During a drag,
 * OnLinkedRotation angle samples set the velocity, and OnDragStop ends the drag and starts the
 * looping sound. Update then turns the object about rotationDirection each frame, cuts the speed
 * by drag, lowers the pitch as it slows, and reports the angle to listeners. Input is ignored
 * while a Disassemble component on the object reports Disassembled.
 */
using UnityEngine;

public class Momentum : MonoBehaviour 
{
	/// <summary>
	/// Speed lost per second while coasting.
	/// </summary>
	public float drag ;
	public float speedMultiplier = 1f;
	public AudioClip momentumSoundClip;
	
	private bool isInit = false;
	private bool isDragging = false;
	private float prevAngle;
	private float prevTime;
	private Vector3 rotationDirection;
	private float velocity;
	private float initialVelocity;
	public GameObject[] listeners;
	
	private Disassemble dis;
	
	private AudioSource momentumAudioSrc;
	
	protected void Start()
	{
		// rotationDirection is read once from Disassemble; without that component it stays zero
		// and the coasting never turns the object.
		dis = (Disassemble)GetComponent(typeof(Disassemble));
		if(dis)
			rotationDirection = dis.rotationDirection;
		
		if(momentumSoundClip)
		{
			// The sound plays from a separate, unparented object placed at this object's starting
			// position.
			GameObject soundObj = new GameObject("Momentum sound");
			momentumAudioSrc = soundObj.AddComponent<AudioSource>();
			soundObj.transform.position = this.transform.position;
			momentumAudioSrc.playOnAwake = false;
			momentumAudioSrc.loop = true;
			momentumAudioSrc.clip = momentumSoundClip;
			momentumAudioSrc.spatialBlend = 1;
		}
	}
	
		
	
	protected void Update()
	{	
		
		
		// A disassembled part only keeps spinning if it was exploded.
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled && !dis.isExploded)
			return;
		
		if(isInit && !isDragging && Mathf.Abs(velocity) > 0){
			
			Vector3 originalEuler = transform.localEulerAngles;
			
			float angle = velocity * Time.deltaTime;
			
			
			if(momentumAudioSrc)
			{
				
				// Pitch falls from 1 toward 0.4 as the speed drops relative to the speed at
				// release; at half that speed it is 0.7.
				momentumAudioSrc.pitch = Mathf.Lerp(0.4f, 1f, Mathf.Abs(velocity/initialVelocity));
			}
			
			transform.localEulerAngles = originalEuler + (angle * rotationDirection);
			
			float sign = Mathf.Sign(velocity);
			// Drag always works against the direction of spin. With velocity 1, drag 100 and a
			// 0.02 s frame, velocity becomes -1, the sign flips, and velocity is set to 0 and the
			// sound stops.
			velocity = velocity - sign * drag * Time.deltaTime;
			
			if(Mathf.Sign(velocity) != sign){
				velocity = 0f;
				if(momentumAudioSrc)
				{
					momentumAudioSrc.Stop();
				}
			}
			
			Vector3 euler = transform.localEulerAngles;
			// Only the Euler components along rotationDirection are kept, and their magnitude is
			// sent, so listeners always get a non-negative angle.
			euler = Vector3.Scale(euler, rotationDirection);
			
			foreach(GameObject go in listeners){
				go.SendMessage("OnLinkedRotation", euler.magnitude, SendMessageOptions.DontRequireReceiver);
			}
		}	
	}
	
	public void OnLinkedCrash(GameObject go){
		velocity = 0f;
		if(momentumAudioSrc)
		{
			momentumAudioSrc.Stop();
		}
	}
	
	public void OnLinkedDisassemble(DisassembleState distate)
	{
		if(distate == DisassembleState.Disassembled)
		{
			if(momentumAudioSrc)
			{
				momentumAudioSrc.Stop();
			}
		}
	}
	
	public void OnLinkedRotation(float angle){
		
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
		
		float curTime = Time.time;
		
		// The first sample of a drag only stores the angle and time, because a speed needs two samples.
		if(!isInit){		
			prevAngle = angle;
			prevTime = curTime;
			isInit = true;
			return;
		}
		
		// Speed is the angle change between two consecutive samples divided by the time between
		// them. Going from 30 to 45 over 0.1 s gives 150, times speedMultiplier.
		velocity = speedMultiplier * (angle - prevAngle) / (curTime - prevTime);
		
		
		prevAngle = angle;
		prevTime = curTime;
	}
	
	
	public void OnDragStart(){
		
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
		
		isDragging = true;
		// A new drag measures its speed from its own samples, not from the last drag's.
		isInit = false;
		velocity = 0f;
	}
	
	public void OnDragStop(){
		
		if(dis && dis.GetDisassembleState() == DisassembleState.Disassembled)
			return;
		
		isDragging = false;
		initialVelocity = velocity;
		
		if(System.Math.Abs(velocity) > 0 && momentumAudioSrc)
		{
			momentumAudioSrc.Play();	
		}
		else if(momentumAudioSrc)
		{
			momentumAudioSrc.Stop();	
		}
			
	}
}
