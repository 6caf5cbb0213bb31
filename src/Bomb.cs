using UnityEngine;
using System.Collections;

[System.Serializable]
public class BombExplosion {
	// Explosion's delay in seconds from bomb creation time
	public float delay;
	public GameObject explosion;
}

[AddComponentMenu("Objects/Bomb")]
public class Bomb : MonoBehaviour {
	public float radius = 5.0f;
	public float power = 10.0f;
	public float slowMotion = 0.05f;
	public float under = 2.0f;
	public Vector3 explosionPos;
	public AudioClip bombSoundClip;
	// Multiple bomb Explosions, eg: Explosion Flash, Explosion Smoke, etc.
	public BombExplosion[] bombExplosions;
	public float emitterDestroyDelay;
	public float bombDelay;
	public float explosionGroundOffset;
	public bool bombTrigger;
	public bool syncExplosion; // works with particle system only
	private Collider[] explodingObjects;

	public IEnumerator OnBomb() {
		Bomb cleanupBomb = null; // Cleanup bomb GameObject if bomb emitter has delay destroy request.
		if (bombDelay > 0.0f)
			yield return new WaitForSeconds (bombDelay);
		if (bombTrigger)
			yield break;
		explosionPos = transform.position;
		explodingObjects = Physics.OverlapSphere(explosionPos, radius);

		// Build the bomb explosion
		if (slowMotion > 0) {
			Time.timeScale = GameManager.GetInstance().GetSlowMotion();
		}

		if (emitterDestroyDelay > 0.0f) {
			cleanupBomb = new GameObject ("BombCleanup").AddComponent<Bomb>();
			cleanupBomb.Invoke ("OnEmitterDestroy", emitterDestroyDelay);
		}
			
		GameObject bombExplosionClone = null;
		for (int i  = 0; i < bombExplosions.Length; i++) {
			bombExplosionClone = Instantiate (bombExplosions[i].explosion, transform.position + GetGroundOffset(bombExplosions[i].explosion), bombExplosions[i].explosion.transform.localRotation);  
			bombExplosionClone.transform.localScale = bombExplosions[i].explosion.transform.lossyScale;
			if (bombExplosions[i].delay > 0.0f) {
				GameObject delayObj = new GameObject ("Bomb Explosion delay");
				delayObj.AddComponent<Bomb> ().StartCoroutine (StartExplosion (bombExplosionClone, bombExplosions[i].delay, delayObj));
			} else {
				bombExplosionClone.SetActive (true);
			}
		}

		// Play bomb explode sound
		if (bombSoundClip) {
			GameObject soundGameObject = new GameObject("Bomb sound");
			AudioSource sound = soundGameObject.AddComponent<AudioSource>();
			soundGameObject.transform.position = transform.position;
			sound.playOnAwake = false;
			sound.clip = bombSoundClip;
			sound.rolloffMode = AudioRolloffMode.Linear;
			sound.priority = 0; // has the highest priority.
			sound.spatialBlend = 1.0f; // 3D sound.
			sound.Play();
			Destroy(soundGameObject, sound.clip.length);
		}

		// Look: moved this little gun away from the exploding ship, so that exploding particle wont be attached to the ship.
		gameObject.transform.parent = null;
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = false;
		}

		// Apply force on all bomb explosion affected object
		float startTime = Time.realtimeSinceStartup;

		// to sync particle effect
		ParticleSystem bombExplosionSystem = bombExplosionClone ? bombExplosionClone.GetComponent<ParticleSystem>() : null;
		int syncStep = 0;

		foreach (Collider col in explodingObjects) {
			if (!col) {
				if (syncExplosion) {
					// to sync particle effect
					bombExplosionSystem.Simulate(bombExplosionSystem.main.duration * syncStep / explodingObjects.Length);
					syncStep++;
				}
				continue;
			}
			Transform hitTargetTransform = FindHitTargetTransform(col.transform);
			if (hitTargetTransform) {
				hitTargetTransform.gameObject.SendMessage("OnPreExplode", explodingObjects, SendMessageOptions.DontRequireReceiver);
				hitTargetTransform.gameObject.SendMessage("OnExplode", this, SendMessageOptions.DontRequireReceiver);
			}

			if (syncExplosion) {
				// explosion particle effect sync
				bombExplosionSystem.Simulate(bombExplosionSystem.main.duration * syncStep / explodingObjects.Length);
				syncStep++;
			}
		}
		float endTime = Time.realtimeSinceStartup;
		print("Total explosion " + (1000 * (endTime - startTime)) + " ms");

		Destroy(gameObject);
	}

	public void OnEmitterDestroy() {
		Destroy(gameObject);
	}

	// public static func so that bomb created from script doesn't need to access explodingObjects.
	public static Transform FindHitTargetTransform(Transform colliderTrans) { 
		Disassemble targetDisassemble = colliderTrans.GetComponent<Disassemble> ();
		Transform hitTargetTransform = colliderTrans;
		if (!targetDisassemble)
			hitTargetTransform = colliderTrans.parent;

		return hitTargetTransform;
	}

	protected void Update() {
		if (bombTrigger && Input.GetMouseButton(2)) {
			bombTrigger = false;
			StartCoroutine(OnBomb());
		}
	}

	Vector3 GetGroundOffset(GameObject bombExplosion) {
		RaycastHit hit;
		float sceneGroundDist = float.PositiveInfinity;
		if (Physics.Raycast(transform.position, -Vector3.up, out hit, sceneGroundDist, 4)) {
			sceneGroundDist = hit.distance;
		}

		print ("bomb ground distance: " + sceneGroundDist);
		if (sceneGroundDist < explosionGroundOffset) {
			sceneGroundDist = explosionGroundOffset - sceneGroundDist;
		} else {
			sceneGroundDist = 0.0f;
		}

		return (Vector3.Distance (bombExplosion.transform.position, transform.position) + sceneGroundDist) * Vector3.up;
	}

	static IEnumerator StartExplosion(GameObject bombGo, float delay, GameObject delayObj) {

		if (delay > 0.0f) {
			yield return new WaitForSeconds (delay);
		}
		bombGo.SetActive (true);
		Destroy (delayObj);
	}
}
