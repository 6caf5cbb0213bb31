using UnityEngine;

public enum LinkedMovementMode
{
	Translation,
	Rotation
};

[AddComponentMenu("Objects/ButtonSlideSwitch")]
public class ButtonSlideSwitch : MonoBehaviour {
	public bool isOn;
	public AudioClip onSoundClip;
	public AudioClip offSoundClip;
	public float onDistance;
	public float offDistance;
	public LinkedMovementMode linkedMovementMode = LinkedMovementMode.Translation;
	public float offTimer;
	public bool canOn = true;
	public GameObject[] touchListeners = new GameObject[0];
	private Disassemble dis;

	protected void Start() {
		dis = GetComponent<Disassemble>();
	}

	// v1.1.0: Button slide switch uses linked movement to channel controller touch event to traget object. Unlike switch button which moves the button 
	// using OnMouseDrag() in its script. Implementation wise depends on (move distance -> external controller) or (tocuh finger -> external controller)
	public void OnLinkedRotation(float angle) {
		if (linkedMovementMode == LinkedMovementMode.Rotation) {
			DoLinkedMovement(angle);
		}
	}

	public void OnLinkedMovement(float deltadist) {
		if (linkedMovementMode == LinkedMovementMode.Translation) {
			DoLinkedMovement(deltadist);
		}
	}

	private void DoLinkedMovement(float distance) {
		bool isLinkedTouch = false;

		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}

		if (!canOn) {
			return;
		}

		if (!isOn && distance > onDistance) {
			isOn = true;
			isLinkedTouch = true;
			if (offTimer > 0.0f) {
				Invoke("OffTimer", offTimer);
			}
		}
		if (isOn && distance < offDistance) {
			isOn = false;
			isLinkedTouch = true;
			if (offTimer > 0.0f) {
				CancelInvoke("OffTimer");
			}
		}

		// draw sound
		if (isLinkedTouch && onSoundClip && offSoundClip) {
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
			// update rotation temp value on next frame
			go.SendMessage("OnLinkedMovement", distance, SendMessageOptions.DontRequireReceiver);

			// toggle button state
			if (isLinkedTouch) {
				go.SendMessage("OnLinkedTouch", isOn, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OffTimer() {
		DoLinkedMovement( 0.0f);
	}

	// Taken apart, by its own part or a linked one, the switch turns off in either mode and stays locked.
	public void OnLinkedDisassemble(DisassembleState distate) {
		if (distate == DisassembleState.Disassembled) {
			dis = null;
			DoLinkedMovement(0);
			canOn = false;
		}
	}
}
