/*
 * Toggles a shower on touch and plays an on or off click. It sends the spray to one particle
 * target picked from showerTargets by which pieces are still attached, and a looping pump sound
 * follows isOn after a short delay. Linked disassembly of any prerequisite forces it off for good,
 * and joint breaks rerun the target choice a frame later.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/Shower")]
public class ShowerButton : MonoBehaviour
{
		public Disassemble[] showerTargets;
		public Disassemble[] prereqShowers;
		public AudioClip onSoundClip;
		public AudioClip pumpSoundClip;
		public AudioClip offSoundClip;
		public bool isOn;
		/// <summary>
		/// Cleared by OnLinkedDisassemble, and nothing here sets it back to true.
		/// </summary>
		public bool canOn = true;
		private AudioSource pumpAudioSrc;
		private Disassemble showerTarget;

		protected void Start ()
		{
				if (pumpSoundClip) {
						var go = new GameObject ("Shower sound");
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
				if (onSoundClip && offSoundClip) {
						var go = new GameObject ("Shower Button sound");
						var audiosrc = go.AddComponent (typeof(AudioSource)) as AudioSource;
						go.transform.position = transform.position;
						audiosrc.playOnAwake = false;
						audiosrc.spatialBlend = 1;
						if (isOn) {
								audiosrc.clip = onSoundClip;
						} else {
								audiosrc.clip = offSoundClip;
						}
						audiosrc.Play ();
						Destroy (go, audiosrc.clip.length);
				}
				StartCoroutine (TurnOnOffShower ());

		}

		public void OnLinkedDisassemble ()
		{
				// If any prerequisite has come apart, the shower is switched off and can no longer
				// be toggled; the spray refresh below still runs either way.
				foreach (Disassemble t in prereqShowers) {
						if (t.GetDisassembled ()) {
								isOn = false;
								canOn = false;
								break;
						}
				}
				StartCoroutine (TurnOnOffShower ());
		}

		public IEnumerator OnJointBreak ()
		{
				// Waits until the end of the frame so the broken joint is gone before the targets
				// are inspected.
				yield return new WaitForEndOfFrame ();
				StartCoroutine (TurnOnOffShower ());
		}

		private IEnumerator TurnOnOffShower ()
		{
				// Stops every target first, so only the one picked below can be spraying.
				foreach (Disassemble d in showerTargets) {
						var emitters = d.GetComponentsInChildren<ParticleEmitter> ();
						foreach (var em in emitters) {
								em.emit = false;
						}
						var pss = d.GetComponentsInChildren<ParticleSystem> ();
						foreach (var ps in pss) {
								ps.Stop ();
						}
				}

				// Needs at least four targets. A missing FixedJoint on element 1 or 3 means that
				// piece has detached, so the spray comes from the element just before it.
				if (showerTargets [1].gameObject.GetComponent<FixedJoint> () == null) {
						showerTarget = showerTargets [0];
				} else if (showerTargets [3].gameObject.GetComponent<FixedJoint> () == null) {
						showerTarget = showerTargets [2];
				} else {
					// Otherwise picks the last target before the first one whose successor is
					// disassembled or mid-disassembly, e.g. with five targets and element 2 in
					// progress the loop stops at i = 1.
					for (int i = 0; i < showerTargets.Length; i++) {
						showerTarget = showerTargets[i];
						if(i < showerTargets.Length - 1) {
							if(showerTargets[i+1].GetDisassembleState() == DisassembleState.Disassembled ||
							   showerTargets[i+1].GetDisassembleState() == DisassembleState.InProgress) {
								break;
							}
						}
					}
				}

				var targetEmitters = showerTarget.GetComponentsInChildren<ParticleEmitter> ();
				foreach (var em in targetEmitters) {
						em.emit = isOn;
				}
				var targetSystems = showerTarget.GetComponentsInChildren<ParticleSystem> ();
				foreach (var ps in targetSystems) {
						if (isOn) {
								ps.Play ();
						} else {
								ps.Stop ();
						}
				}

				if (pumpAudioSrc) {
						// Pausing rather than stopping lets the loop resume where it left off.
						yield return new WaitForSeconds (0.25f);
						if (isOn) {
								pumpAudioSrc.Play ();
						} else {
								pumpAudioSrc.Pause ();
						}
				}
		}
}
