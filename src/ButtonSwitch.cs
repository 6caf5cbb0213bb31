/*
 * Toggles an on/off state on each touch, moves the button by the matching translate and rotate
 * offsets, plays a sound and sends the new state to listeners as OnLinkedTouch. The offsets are
 * applied relative to the current pose. A positive offTimer makes the switch touch itself again to
 * flip back. A disassembled part or OnLinkedDisassemble blocks all further touches.
 */
using UnityEngine;

[AddComponentMenu("Objects/ButtonSwitch")]
public class ButtonSwitch : MonoBehaviour {
	public bool isOn;
	public bool singleShot;
	public bool singleState;
	public AudioClip onSoundClip;
	public AudioClip offSoundClip;
	public Vector3 offRotate;
	public Vector3 onRotate;
	public Vector3 offTranslate;
	public Vector3 onTranslate;
	public float offTimer;
	public bool canOn = true;
	public GameObject[] touchListeners = new GameObject[0];
	private Disassemble dis;

	protected void Start() {
		dis = GetComponent<Disassemble>();
	}

	public void OnTouch() {
		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}
		if (!canOn) {
			return;
		}
		// With singleState set, isOn never changes, so every touch reapplies the same offset
		// again.
		if (!singleState) {
			isOn = !isOn;
		}
		if (singleShot) {
			canOn = false;
		}

		if (isOn) {
			transform.Translate(onTranslate);
			// The vector's length is the angle in degrees; (0,0,30) rotates 30 degrees about z.
			transform.localRotation *= Quaternion.AngleAxis(onRotate.magnitude, onRotate);
			if (offTimer > 0.0f) {
				// The timed call flips the switch back off; turning off by hand cancels any
				// pending call.
				Invoke("OnTouch", offTimer);
			}
		} else {
			transform.Translate(offTranslate);
			transform.localRotation *= Quaternion.AngleAxis(offRotate.magnitude, offRotate);
			if (offTimer > 0.0f) {
				CancelInvoke("OnTouch");
			}
		}

		// draw sound
		if (onSoundClip && offSoundClip) {
			GameObject soundGameObject = new GameObject("Button sound");
			AudioSource sound = soundGameObject.AddComponent<AudioSource>();
			soundGameObject.transform.position = transform.position;
			sound.playOnAwake = false;
			sound.rolloffMode = AudioRolloffMode.Linear;
			sound.spatialBlend = 1.0f; // 3D sound.
			if (isOn) {
				sound.clip = onSoundClip;
			} else {
				sound.clip = offSoundClip;
			}
			sound.Play();
			Destroy(soundGameObject, sound.clip.length);
		}
		
		// send message to listeners
		foreach (GameObject go in touchListeners) {
			go.SendMessage("OnLinkedTouch", isOn, SendMessageOptions.DontRequireReceiver);
		}
	}

	// LOOK: disassembly doesn't work with linked object
	public void OnLinkedDisassemble(DisassembleState distate) {
		if (distate != DisassembleState.Assembled) {
			canOn = false;
		}
	}
}
