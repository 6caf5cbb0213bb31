/*
 * Spawns splash and ripple effects and a collision sound when a rigidbody or character controller
 * enters this water trigger fast enough. The sound comes from a static pool of maxSounds audio
 * objects that every Splash instance shares. A slot counts as free while its clip is null, and the
 * coroutine that plays a clip clears it again after the clip's length.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/Splash")]
public class Splash : MonoBehaviour
{
		public AudioClip collisionSound;
		public AudioRolloffMode collisionRolloffMode = AudioRolloffMode.Linear;
		public float splashThreshold;
		public ParticleEmitter splashPrefab;
		public GameObject ripplePrefab;
		public ParticleSystem splashSystemPrefab;
		public ParticleSystem rippleSystemPrefab;
		public float waterLevel;
		static int maxSounds = 2;
		static GameObject[] audioSources;

		protected void Start ()
		{
				// The pool is static, so the first instance creates it and later instances only
				// rebuild slots whose objects have since been destroyed.
				if (audioSources == null) {
						audioSources = new GameObject[maxSounds];
				}
				for (int i = 0; i < maxSounds; i++) {
						if (audioSources [i] == null) {
								audioSources [i] = new GameObject ("Collision sound");
								var audiosrc = audioSources [i].AddComponent (typeof(AudioSource)) as AudioSource;
								audiosrc.playOnAwake = false;
								audiosrc.priority = 0;
								audiosrc.rolloffMode = AudioRolloffMode.Linear;
								audiosrc.spatialBlend = 1;
						}
				}
		}

		protected void OnControllerColliderHit (ControllerColliderHit chit)
		{
				// A character controller is judged by its total speed, while rigidbodies are
				// judged by vertical velocity only.
				StartCoroutine (DoTriggerEnter (chit.controller.gameObject.GetComponent<Collider> (), chit.controller.velocity.magnitude));
		}

		protected IEnumerator OnTriggerEnter (Collider otherCollider)
		{
				var otherrb = FindRigidbody (otherCollider.gameObject);
				if (otherrb == null) {
						yield break;
				}
				// Colliders with no Rigidbody on themselves or any ancestor make no splash.
				StartCoroutine (DoTriggerEnter (otherCollider, otherrb.velocity.y));
		}

		private IEnumerator DoTriggerEnter (Collider otherCollider, float hitmag)
		{
				// Every effect, not just the sound, depends on collisionSound being set. Effects
				// appear at the other object's x and z, at the top of this water collider.
				if (collisionSound && Mathf.Abs (hitmag) > splashThreshold) {
						var splashPos = otherCollider.gameObject.transform.position;
						splashPos.y = GetComponent<Collider> ().bounds.max.y;
						if (splashPrefab) {
								var pemit = Instantiate (splashPrefab, splashPos, Quaternion.identity);
								pemit.emit = true;
						}
						if (ripplePrefab) {
								var rip = Instantiate (ripplePrefab, splashPos, ripplePrefab.transform.rotation);
								rip.SetActive (true);
						}
						if (splashSystemPrefab) {
								var psyst = Instantiate (splashSystemPrefab, splashPos, splashSystemPrefab.transform.rotation);
								psyst.gameObject.SetActive (true);
								psyst.Play ();
						}
						if (rippleSystemPrefab) {
								var rsyst = Instantiate (rippleSystemPrefab, splashPos, rippleSystemPrefab.transform.rotation);
								rsyst.gameObject.SetActive (true);
								rsyst.Play ();
						}

						GameObject go = null;
						AudioSource audiosrc = null;

						// Takes the first idle slot; if all slots are playing, the effects still
						// spawn but no sound plays.
						for (int i = 0; i < maxSounds; i++) {
								if (audioSources [i].GetComponent<AudioSource> ().clip == null) {
										go = audioSources [i];
										audiosrc = audioSources [i].GetComponent<AudioSource> ();
										break;
								}
						}

						if (go && audiosrc) {
								go.name = "Splash sound " + name;
								go.transform.position = otherCollider.gameObject.transform.position;
								audiosrc.clip = collisionSound;
								audiosrc.rolloffMode = collisionRolloffMode;
								audiosrc.Play ();
								// Keeping the clip assigned for its full length is what marks the
								// slot busy to other splashes.
								yield return new WaitForSeconds (collisionSound.length);
								audiosrc.clip = null;
								go.name = "Splash sound";
						}
				}
		}

		private static float CalculateArea (GameObject gm)
		{
				var disassembleRoot = gm;
				var parent = gm.transform.parent;
				while (parent) {
						var dis = parent.GetComponent<Disassemble> ();
						if (dis) {
								disassembleRoot = parent.gameObject;
								parent = disassembleRoot.transform.parent;
						} else {
								parent = null;
						}
				}
				var boxcols = disassembleRoot.GetComponentsInChildren<Collider> ();
				float boxarea = 0;
				foreach (var col in boxcols) {
						boxarea += col.bounds.size.x * col.bounds.size.z;
				}
				return boxarea;
		}

		/// <summary>
		/// Walks up the parents until one has a Rigidbody, and returns null if none up to the root
		/// has one.
		/// </summary>
		private Rigidbody FindRigidbody (GameObject otherObj)
		{
				Rigidbody rb = otherObj.GetComponent<Rigidbody> ();
				while (rb == null) {
						if (otherObj.transform.parent != null) {
								otherObj = otherObj.transform.parent.gameObject;
								rb = otherObj.GetComponent<Rigidbody> ();
						} else {
								break;
						}
				}
				return rb;
		}
}
