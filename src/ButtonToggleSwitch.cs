/*
 * On each touch, plays a toggle sound and sends OnLinkedToggle to every listener. The message goes
 * out only when this switch can act and every dependency ButtonSwitch is on.
 */
using UnityEngine;

[AddComponentMenu("Objects/ButtonToggleSwitch")]
public class ButtonToggleSwitch : MonoBehaviour {
	public AudioClip toggleSoundClip;
	public bool canOn = true;
	public GameObject[] toggleListeners = new GameObject[0];
	public ButtonSwitch[] dependencies = new ButtonSwitch[0];
	private Disassemble dis;

	protected void Start() {
		dis = GetComponent<Disassemble>();
	}

	public void OnTouch() {
		// A disassembled part gives no sound and no toggle.
		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}

		// draw toggle sound
		if (toggleSoundClip) {
			GameObject soundGameObject = new GameObject("Button sound");
			AudioSource sound = soundGameObject.AddComponent<AudioSource>();
			soundGameObject.transform.position = transform.position;
			sound.playOnAwake = false;
			sound.rolloffMode = AudioRolloffMode.Linear;
			sound.spatialBlend = 1.0f; // 3D sound.
			sound.clip = toggleSoundClip;
			sound.Play();
			Destroy(soundGameObject, sound.clip.length);
		}

		// Starts from canOn, so a locked switch never toggles; with no dependencies, only canOn
		// decides.
		bool dependenciesReady = canOn;
		foreach (ButtonSwitch dep in dependencies) {
			dependenciesReady = dependenciesReady && dep.isOn;
		}
		// The sound has already played, so a blocked touch is still heard.
		if (!dependenciesReady) {
			return;
		}

		foreach (GameObject listener in toggleListeners) {
			listener.SendMessage("OnLinkedToggle", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnLinkedDisassemble(DisassembleState distate) {
		if (distate != DisassembleState.Assembled) {
			canOn = false;
		}
	}
}
