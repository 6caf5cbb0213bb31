/*
 * Drives a steam button. A touch toggles isOn, and a linked knob sets shootWater once its angle
 * exceeds 5. Particle systems named emitterName and the looping pump sound run only while both are
 * true. While the button is on, its texture blinks and the other buttons are disabled; a
 * disassembled prerequisite forces everything off and blocks further touches.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/SteamShot")]
public class SteamShot : MonoBehaviour
{
		public Disassemble[] portafilterTargets;
		public string emitterName = "Steam";
		public Disassemble[] prereqEspressos;
		public GameObject[] otherButtons;
		public Texture2D offButtons;
		public Texture2D onButtons;
		public AudioClip onSoundClip;
		public AudioClip pumpSoundClip;
		public AudioClip offSoundClip;
		public float extractionTime = 18f;
		private float currentTime;
		private bool isOn;
		private bool shootWater;
		private Disassemble portafilterTarget;
		private AudioSource pumpAudioSrc;
		private float knobAngle;
		private bool canOn = true;

		protected void Start ()
		{
				if (pumpSoundClip) {
						var go = new GameObject ("Pump sound");
						pumpAudioSrc = go.AddComponent (typeof(AudioSource)) as AudioSource;
						go.transform.position = transform.position;
						pumpAudioSrc.playOnAwake = false;
						pumpAudioSrc.loop = true;
						pumpAudioSrc.clip = pumpSoundClip;
						pumpAudioSrc.rolloffMode = AudioRolloffMode.Linear;
						pumpAudioSrc.spatialBlend = 1;
				}
		}

		public void OnTouch ()
		{
				if (!canOn) {
						return;
				}

				isOn = !isOn;

				if (onSoundClip && offSoundClip && pumpAudioSrc) {
						var go = new GameObject ("Button On sound");
						var audiosrc = go.AddComponent (typeof(AudioSource)) as AudioSource;
						go.transform.position = transform.position;
						audiosrc.playOnAwake = false;
						if (isOn) {
								audiosrc.clip = onSoundClip;
						} else {
								audiosrc.clip = offSoundClip;
						}
						audiosrc.rolloffMode = AudioRolloffMode.Linear;
						audiosrc.spatialBlend = 1;
						audiosrc.Play ();
						Destroy (go, audiosrc.clip.length);
				}
				StartCoroutine (TurnOnOffLights ());

				// Reapplies the last knob angle so that toggling the button starts or stops steam
				// right away.
				OnLinkedRotation (knobAngle);

				foreach (GameObject ob in otherButtons) {
						// The other buttons are disabled while this one is on and enabled again
						// when it turns off.
						ob.SendMessage ("OnButtonEnable", !isOn, SendMessageOptions.DontRequireReceiver);
				}
		}
		
		public void OnButtonEnable (bool isEnable)
		{
				canOn = isEnable;
		}

		public void OnLinkedDisassemble ()
		{
				foreach (Disassemble t in prereqEspressos) {
						if (t.GetDisassembled ()) {
								isOn = false;
								shootWater = false;
								canOn = false;
								if (pumpAudioSrc) {
										pumpAudioSrc.Pause ();
								}
								// Shows the off texture, since the blinking loop exits once canOn
								// is false.
								GetComponent<Renderer> ().materials [0].mainTexture = offButtons;
								break;
						}
				}
				TurnOnOffWater ();
		}

		public void OnLinkedRotation (float angle)
		{
				knobAngle = angle;
				if (knobAngle > 5f) {
						shootWater = true;
				} else {
						shootWater = false;
				}
				TurnOnOffWater ();
		}

		private void TurnOnOffWater ()
		{
				foreach (Disassemble d in portafilterTargets) {
						var pss = d.GetComponentsInChildren<ParticleSystem> ();
						foreach (var ps in pss) {
								if (ps.name == emitterName) {
										ps.Stop ();
								}
						}
						// Picks the last portafilter target before the first whose successor is
						// disassembled, e.g. with three targets and element 1 disassembled,
						// element 0 is chosen. This runs once per outer target and gives the same
						// result each time.
						for (int i = 0; i < portafilterTargets.Length; i++) {
								portafilterTarget = portafilterTargets [i];
								if (i < portafilterTargets.Length - 1) {
										if (portafilterTargets [i + 1].GetDisassembled ()) {
												break;
										}
								}
						}
				}

				var targetSystems = portafilterTarget.GetComponentsInChildren<ParticleSystem> ();
				foreach (var ps in targetSystems) {
						if (ps.name == emitterName) {
								if (isOn && shootWater) {
										ps.Play ();
								} else {
										ps.Stop ();
								}
						}
				}

				// Starts the pump only when it isn't already playing, so the loop is not
				// restarted; any off condition pauses it.
				if (isOn && shootWater && pumpAudioSrc && !pumpAudioSrc.isPlaying) {
						pumpAudioSrc.Play ();
				} else if (!isOn || !shootWater) {
						if (pumpAudioSrc && pumpAudioSrc.isPlaying) {
								pumpAudioSrc.Pause ();
						}
				}
		}

		private IEnumerator TurnOnOffLights ()
		{
				// A nonzero count means a blink loop is already running, so a second one is not
				// started.
				if (currentTime > 0f) {
						yield break;
				}
				// Each pass takes one second, so currentTime counts seconds: with extractionTime
				// 18, the button blinks for about 18 seconds unless it is turned off or disabled
				// first.
				while (currentTime < extractionTime && isOn && canOn) {
						print ("water shot: " + currentTime);
						GetComponent<Renderer> ().materials [0].mainTexture = onButtons;
						yield return new WaitForSeconds (0.5f);
						GetComponent<Renderer> ().materials [0].mainTexture = offButtons;
						yield return new WaitForSeconds (0.5f);
						currentTime ++;
				}
				currentTime = 0f;
		}
}
