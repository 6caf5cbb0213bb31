/*
 * Each keypad button appends its digit to one running four-digit code that all buttons share, and
 * plays a positional beep. When the code matches the static combination, it makes the safe handle
 * and every Disassemble under the keypad's parent removable, then plays an unlock sound half a
 * second later.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/Safe Keypad")]
public class SafeKeypad : MonoBehaviour
{
		/// <summary>
		/// Static, so one combination applies to every keypad instance in the scene.
		/// </summary>
		public static int combination = 7331;
		public Disassemble safeDoorHandle;
		public AudioClip beepSoundClip;
		public AudioClip unlockSoundClip;
		public int myNumber;
		/// <summary>
		/// Static, so presses on any button instance build the same running code.
		/// </summary>
		private static int currentCombination = 0;
		private Disassemble dis;

		protected void Start ()
		{
				dis = GetComponent<Disassemble> ();
		}

		public IEnumerator OnTouch ()
		{
				// Once this button is itself removable, the unlock loop below has already run, so
				// further presses are ignored.
				if (dis && dis.canDisassemble) {
						yield break;
				}

				// Shifts the code left one digit and drops the oldest digit past four, e.g. 7331
				// then 5 gives 73315, reduced to 3315.
				currentCombination = (currentCombination * 10) + myNumber;
				if (currentCombination > 9999) {
						currentCombination %= 10000;
				}
				print ("currentCombination: " + currentCombination);

				if (beepSoundClip) {
						var go = new GameObject ("Beep sound");
						var audiosrc = go.AddComponent (typeof(AudioSource)) as AudioSource;
						go.transform.position = transform.position;
						audiosrc.playOnAwake = false;
						audiosrc.clip = beepSoundClip;
						audiosrc.spatialBlend = 1;
						audiosrc.Play ();
						Destroy (go, beepSoundClip.length);
				}

				if (currentCombination == combination) {
						print ("unlocked combination");
						if (safeDoorHandle) {
								safeDoorHandle.canDisassemble = true;
								safeDoorHandle.disassembleOnExceedConstraint = false;
						}

						if (transform.parent) {
								var parentDis = transform.parent.GetComponent<Disassemble> ();
								if (parentDis) {
										parentDis.canDisassemble = true;
								}
								var childParts = transform.parent.GetComponentsInChildren<Disassemble> ();
								foreach (var part in childParts) {
										part.canDisassemble = true;
								}
						}

						if (unlockSoundClip) {
								yield return new WaitForSeconds (0.5f);
								var unlockGo = new GameObject ("Unlock sound");
								var unlockAudioSrc = unlockGo.AddComponent (typeof(AudioSource)) as AudioSource;
								unlockGo.transform.position = transform.position;
								unlockAudioSrc.playOnAwake = false;
								unlockAudioSrc.clip = unlockSoundClip;
								unlockAudioSrc.spatialBlend = 1;
								unlockAudioSrc.Play ();
								Destroy (unlockGo, unlockSoundClip.length);
						}
				}

				if(currentCombination == 1337) {
						AchievementManager.Instance.UnlockAchievement("NOOB");
				}
		}
}
