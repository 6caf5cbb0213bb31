/*
 * Simulates a sink basin on each physics step. The tap adds fillRate and an open stopper removes
 * drainRate, and the net change moves the liquid object and volume together. Ripple and drain
 * effects are toggled to match, and listeners get volume and emptiness through SendMessage.
 * Tipping the sink upside down, or breaking it while it holds water, dumps all of it in a splash.
 */
using UnityEngine;

[AddComponentMenu("Objects/Sink")]
public class Sink : MonoBehaviour
{
		public GameObject[] sinkListeners = new GameObject[0];
		public GameObject liquid;
		public Vector3 cupUpAxis;
		public ParticleEmitter liquidSplash;
		public ParticleSystem liquidSplashSystem;
		public AudioClip splashSoundClip;
		public GameObject waterRipple;
		public GameObject waterDrain;
		public float minVolume = 0;
		public float maxVolume = 0.5f;
		public float volume = 0;
		public float fillRate = 0.0005f;
		public float drainRate = 0.001f;
		public float rippleMin = 0.02f;
		public float rippleMax = 0.5f;
		private Vector3 emptyLiquidPosition;
		private bool tapOn = false;
		private bool stopperOn = true;
		private bool sinkBroken = false;
		private float rippleTo;

		protected void Start ()
		{
				// Stores where the liquid would sit at zero volume, taking the starting offset to
				// equal the initial volume; splashes put the liquid back here.
				emptyLiquidPosition = liquid.transform.localPosition - new Vector3 (0, volume, 0);
		}

		public void OnExplode ()
		{
				OnBreak ();
		}

		public void OnBreak ()
		{
				sinkBroken = true;
				if (volume > 0) {
						WaterSplash ();
				}

		}

		public void OnLinkedMovement (float distance)
		{
				// Linked movement above 0.01 counts as the stopper being pulled open, which lets
				// the sink drain.
				if (distance > 0.01) {
						if (stopperOn) {
								stopperOn = false;
						}
				} else {
						if (!stopperOn) {
								stopperOn = true;
						}
				}
		}

		public void OnTapOnOff (bool on)
		{
				tapOn = on;
		}

		protected void FixedUpdate ()
		{
				FillSink ();
				RippleWater ();

				if (volume > 0) {
						var cupUp = transform.TransformDirection (cupUpAxis);
						// A positive dot product means the basin's up axis points more than 90
						// degrees away from world up, so the water pours out.
						if (Vector3.Dot (cupUp, Vector3.down) > 0) {
								WaterSplash ();
						}
				}
		}

		private void WaterSplash ()
		{
				if (liquidSplash) {
						var pemit = Instantiate (liquidSplash, liquidSplash.transform.position, liquidSplash.transform.rotation);
						pemit.emit = true;
				}
				if (liquidSplashSystem) {
						var psyst = Instantiate (liquidSplashSystem, liquidSplashSystem.transform.position, liquidSplashSystem.transform.rotation);
						psyst.Play ();
				}
				// Hiding the liquid and zeroing volume makes the next fill start from empty and
				// reactivate the liquid.
				liquid.SetActive (false);
				liquid.transform.localPosition = emptyLiquidPosition;
				volume = 0;
				if (splashSoundClip) {
						var go = new GameObject ("Splash sound");
						var audiosrc = go.AddComponent (typeof(AudioSource)) as AudioSource;
						go.transform.position = transform.position;
						audiosrc.playOnAwake = false;
						audiosrc.clip = splashSoundClip;
						audiosrc.rolloffMode = AudioRolloffMode.Linear;
						audiosrc.spatialBlend = 1;
						audiosrc.Play ();
						Destroy (go, audiosrc.clip.length);
				}
				foreach (GameObject sl in sinkListeners) {
						sl.SendMessage ("OnSinkEmpty", true, SendMessageOptions.DontRequireReceiver);
				}
		}

		private void RippleWater ()
		{
				var water = liquid.GetComponent<UnityStandardAssets.Water.WaterBase> ();
				if (water) {
						var vec = water.sharedMaterial.GetVector ("_DistortParams");
						// Eases the distortion toward rippleTo at 0.05 per second; because it
						// edits sharedMaterial, every renderer using that material changes too.
						vec.y = Mathf.MoveTowards (vec.y, rippleTo, 0.05f * Time.deltaTime);
						water.sharedMaterial.SetVector ("_DistortParams", vec);
				}
		}

		private void FillSink ()
		{
				float voldelta = 0;

				if (tapOn) {
						voldelta += fillRate;
				}
				if (!stopperOn) {
						voldelta -= drainRate;
				}

				// Still water gets gentle ripples and moving water strong ones. A running tap with
				// an open stopper gives 0.0005 minus 0.001, which is -0.0005, a net drain.
				rippleTo = voldelta == 0 ? rippleMin : rippleMax;
				if (voldelta == 0) {
						if (waterRipple) {
								waterRipple.SetActive (false);
						}
						if (waterDrain) {
								waterDrain.SetActive (false);
						}
						return;
				} else {
						// A broken sink still updates its ripple target but no longer gains or
						// loses volume.
						if (sinkBroken) {
								return;
						}

						if (voldelta > 0 && !liquid.activeSelf) {
								liquid.SetActive (true);
								foreach (GameObject sl in sinkListeners) {
										sl.SendMessage ("OnSinkEmpty", false, SendMessageOptions.DontRequireReceiver);
								}
						}
						if (voldelta > 0) {
								if (waterRipple && !waterRipple.activeSelf) {
										waterRipple.SetActive (true);
								}
								if (waterDrain && waterDrain.activeSelf) {
										waterDrain.SetActive (false);
								}
						}
						// Near-empty draining hides the liquid and reports empty only once, then
						// returns before volume can fall further.
						if (voldelta < 0 && volume <= 0.001f) {
								if (liquid.activeSelf) {
										liquid.SetActive (false);
										foreach (GameObject sl in sinkListeners) {
												sl.SendMessage ("OnSinkEmpty", true, SendMessageOptions.DontRequireReceiver);
										}
								}
								return;
						} else if (voldelta < 0) {
								if (waterRipple && waterRipple.activeSelf) {
										waterRipple.SetActive (false);
								}
								if (waterDrain && !waterDrain.activeSelf) {
										waterDrain.SetActive (true);
								}
						}
				}

				// The limits are checked before the step is added, so volume can end up one step
				// past maxVolume or minVolume.
				if (voldelta > 0 && volume > maxVolume) {
						return;
				}
				if (voldelta < 0 && volume < minVolume) {
						return;
				}
				// Moves the liquid along its own y axis by the same amount added to volume, so the
				// surface height stays in step with volume.
				liquid.transform.Translate (0, voldelta, 0);
				volume += voldelta;

				foreach (GameObject sl in sinkListeners) {
						sl.SendMessage ("OnSinkVolume", volume, SendMessageOptions.DontRequireReceiver);
				}
		}
}
