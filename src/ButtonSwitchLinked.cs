/*
 * Sets a requested on/off state sent by other objects, or flips it through OnLinkedToggle. It
 * moves and rotates the button by the matching Euler offsets, plays a sound and passes the state
 * on to its listeners. It acts only on a real change of state, so a repeated request for the
 * current state does nothing.
 */
using UnityEngine;

[AddComponentMenu("Objects/ButtonSwitchLinked")]
public class ButtonSwitchLinked : MonoBehaviour {
	public bool isOn;
	public bool singleShot;
	public AudioClip onSoundClip;
	public AudioClip offSoundClip;
	public Vector3 offRotate;
	public Vector3 onRotate;
	public Vector3 offTranslate;
	public Vector3 onTranslate;
	public bool canOn = true;
	public GameObject[] touchListeners = new GameObject[0];
	private Disassemble dis;

	protected void Start() {
		dis = GetComponent<Disassemble>();
	}

	public void OnLinkedToggle() {
		OnLinkedTouch (!isOn);
	}

	// Specialized switch's touch function, linked from user request.
	public void OnLinkedTouch(bool onState) {
		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}
		if (!canOn) {
			return;
		}

		// A request for the state already held falls to the final branch, so it plays no sound,
		// sends no message and does not spend a singleShot.
		if ((!isOn) && onState) {
			isOn = onState;
			transform.Translate(onTranslate);
			transform.Rotate(onRotate);
		} else if ((isOn) && !onState) {
			isOn = onState;
			transform.Translate(offTranslate);
			transform.Rotate(offRotate);
		} else {
			return;
		}

		// The lock is taken only after a successful change.
		if (singleShot) {
			canOn = false;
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
			// Listeners of the same kind pass the state on down a chain; a repeated state stops
			// there.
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
