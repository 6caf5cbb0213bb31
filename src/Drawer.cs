/*
 * Plays a positional close sound when a linked movement brings the drawer to a distance of 0.1 or
 * less after it was open, and stops reacting once the drawer is disassembled. The closed flag
 * makes each close sound only once.
 */
using UnityEngine;

[AddComponentMenu("Objects/Drawer")]
public class Drawer : MonoBehaviour {

	public AudioClip closeSoundClip;
	Disassemble dis;
	bool closed = true;

	protected void Start() {
		dis = GetComponent<Disassemble>();
	}

	public void OnLinkedMovement(float distance) {
		if (dis && dis.GetDisassembleState() == DisassembleState.Disassembled) {
			return;
		}

		if (distance <= 0.1 && !closed) {
			closed = true;

			// play sound
			var go = new GameObject("Drawer close sound");
			var aud = go.AddComponent<AudioSource>();
			go.transform.position = transform.position;
			aud.playOnAwake = false;
			aud.clip = closeSoundClip;
			aud.rolloffMode = AudioRolloffMode.Linear;
			aud.spatialBlend = 1.0f; // 3D
			aud.Play();
			// The temporary sound object destroys itself once the clip has had time to finish.
			Object.Destroy(go, aud.clip.length);
		} else if (distance > 0.1) {
			closed = false;
		}
	}
}
