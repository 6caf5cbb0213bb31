/*
 * Slides two doors through four states: 0 closed, 1 opening, 2 open, 3 closing. A trigger entry or
 * an OnOpen message starts opening. Update moves doorR by the three curves and doorL by their
 * negation, then closes after doorCloseTimeout seconds with nothing staying in the trigger.
 * StateTransition records each phase's start time, plays sounds and sends listeners OnOpen once
 * fully open and OnClose once fully shut.
 */
using UnityEngine;

[AddComponentMenu("Objects/Automatic Door")]
public class AutomaticDoor : MonoBehaviour {

	public AnimationCurve doorAnimationX;
	public AnimationCurve doorAnimationY;
	public AnimationCurve doorAnimationZ;
	
	public AudioClip openSound;
	public AudioClip closeSound;
	
	public GameObject doorL;
	public GameObject doorR;
	
	public float doorCloseTimeout = 5;
	
	public GameObject[] listeners = {};
	
	private int state = 0;
	private float openingTime = 0;
	private float openTime = 0;
	private float closingTime = 0;
	/// <summary>
	/// Set in Start to the latest last-key time across the three curves; an empty curve counts as
	/// 0.
	/// </summary>
	private float animationDuration = 0;
	
	private Vector3 initialPosR = Vector3.zero;
	private Vector3 initialPosL = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		if(doorR)
			initialPosR = doorR.transform.localPosition;
		if(doorL)
			initialPosL = doorL.transform.localPosition;
		
		animationDuration = Mathf.Max(((doorAnimationX.length>0)?doorAnimationX.keys[doorAnimationX.length-1].time:0),
									  ((doorAnimationY.length>0)?doorAnimationY.keys[doorAnimationY.length-1].time:0),
									  ((doorAnimationZ.length>0)?doorAnimationZ.keys[doorAnimationZ.length-1].time:0));
	}
	
	// Update is called once per frame
	void Update () {
		switch(state) {
		case 1:
			// A door whose Disassemble reports it detached is left where it is; each door needs a
			// Disassemble component here.
			if(doorR && !doorR.GetComponent<Disassemble>().GetDisassembled())
				doorR.transform.localPosition = initialPosR + new Vector3(doorAnimationX.Evaluate(Time.time-openingTime),
															doorAnimationY.Evaluate(Time.time-openingTime),
															doorAnimationZ.Evaluate(Time.time-openingTime));
			
			// The left door moves by the negated offset, so the two doors part symmetrically.
			if(doorL && !doorL.GetComponent<Disassemble>().GetDisassembled())
				doorL.transform.localPosition = initialPosL - new Vector3(doorAnimationX.Evaluate(Time.time-openingTime),
															doorAnimationY.Evaluate(Time.time-openingTime),
															doorAnimationZ.Evaluate(Time.time-openingTime));
			if(Time.time - openingTime > animationDuration) {
				StateTransition(2);
			}
			break;
		case 2:
			if(Time.time - openTime > doorCloseTimeout) {
				StateTransition(3);
			}
			break;
		case 3:
			// Closing plays the curves backwards, from animationDuration down to 0.
			if(doorR && !doorR.GetComponent<Disassemble>().GetDisassembled())
				doorR.transform.localPosition = initialPosR + new Vector3(doorAnimationX.Evaluate(animationDuration-(Time.time-closingTime)),
															doorAnimationY.Evaluate(animationDuration-(Time.time-closingTime)),
															doorAnimationZ.Evaluate(animationDuration-(Time.time-closingTime)));
			
			if(doorL && !doorL.GetComponent<Disassemble>().GetDisassembled())
				doorL.transform.localPosition = initialPosL - new Vector3(doorAnimationX.Evaluate(animationDuration-(Time.time-closingTime)),
															doorAnimationY.Evaluate(animationDuration-(Time.time-closingTime)),
															doorAnimationZ.Evaluate(animationDuration-(Time.time-closingTime)));
			if(Time.time - closingTime > animationDuration) {
				StateTransition(0);
			}
			break;
		}
	}
	
	private void StateTransition(int newState) {
		switch(state) {
		case 0:
			if(newState == 1) {
				openingTime = Time.time;
				if(openSound) GetComponent<AudioSource>().PlayOneShot(openSound);
			}
			break;
		case 1:
			if(newState == 2) {
				openTime = Time.time;
			}
			if(newState == 3) {
				// Reversing mid-opening backdates closingTime so closing starts from the current
				// position. With a 2 s duration and 0.5 s of opening, closingTime = now - 1.5, and
				// the curves are first evaluated at 2 - 1.5 = 0.5.
				closingTime = Time.time - (animationDuration-(Time.time-openingTime));
				if(closeSound) GetComponent<AudioSource>().PlayOneShot(closeSound);
			}

			break;
		case 2:
			if(newState == 3) {
				closingTime = Time.time;
				if(closeSound) GetComponent<AudioSource>().PlayOneShot(closeSound);
			}
			break;
		case 3:
			if(newState == 1) {
				// Same backdating for reopening part way through closing.
				openingTime = Time.time - (animationDuration-(Time.time-closingTime));
				if(openSound) GetComponent<AudioSource>().PlayOneShot(openSound);
			}
			break;
		}
		state = newState;
		
		if(newState == 0)
		{
			foreach(GameObject obj in listeners)
			{
				obj.SendMessage("OnClose",SendMessageOptions.DontRequireReceiver);
			}
		}
		if(newState == 2)
		{
			foreach(GameObject obj in listeners)
			{
				obj.SendMessage("OnOpen",SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public void OnOpen() {
		// While fully open, another open request only restarts the close timeout.
		if(state == 2)
			OnStayOpen();
		else
			StateTransition(1);
	}
	
	public void OnClose() {
		// From 3 this re-enters 3 without changing closingTime.
		if(state != 0)
			StateTransition(3);
	}
	
	public void OnStayOpen() {
		openTime = Time.time;
	}
	
	private void OnTriggerEnter() {
		OnOpen();
	}
	
	/// <summary>
	/// Anything staying in the trigger keeps resetting openTime, which holds the door open.
	/// </summary>
	private void OnTriggerStay() {
		OnStayOpen();
	}
}
