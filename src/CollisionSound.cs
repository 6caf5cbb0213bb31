/*
 * Plays impact sounds from a pool of eight positional audio objects that every instance shares
 * through a static array. Each hit, from OnCollisionEnter or PerformCollision, starts a coroutine.
 * The coroutine drops weak or lopsided hits, limits how many copies of one clip play at once, and
 * holds a free pool slot for the length of the clip before freeing it. Glass components on the
 * object are hidden or destroyed around the sound, and the clip moves through collisionSounds on
 * disassembly or once the glass is broken.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CollisionInfo {
    
    public GameObject audioSource;
    public GameObject source;
}

public class CollisionSound : MonoBehaviour {

	public AudioClip collisionSound;
	public AudioClip[] collisionSounds;
	public AudioRolloffMode collisionRolloffMode = AudioRolloffMode.Linear;

	public float colliderSizeThreshold = 0.1f;

    private int collisionIndex = 0;
    private static int maxSounds = 8;
    private static int maxPerSound = 2;
    /// <summary>
    /// The first Start creates this shared pool, and later Starts refill any slot whose object was
    /// destroyed. A slot is free when its AudioSource clip is null.
    /// </summary>
    private static CollisionInfo[] audioSources;
    /// <summary>
    /// Lets one object play only one collision sound at a time. It is set before the pool scan and
    /// cleared on each later exit.
    /// </summary>
    private bool isColliding = false;

    protected void Start() {
        if (audioSources == null) {
            audioSources = new CollisionInfo[maxSounds];
        }

        for (int i = 0; i < maxSounds; i++) {
            if (audioSources[i] == null) {
                audioSources[i] = new CollisionInfo();
            }

            if (audioSources[i].audioSource == null) {
                audioSources[i].audioSource = new GameObject("Collision sound");
                AudioSource audioSource = audioSources[i].audioSource.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
                audioSource.spatialBlend = 1f;
                audioSource.priority = 0;
                audioSource.rolloffMode = AudioRolloffMode.Linear;
            }
        }
    }

	public void OnLinkedDisassemble(DisassembleState distate) {

		OnChangeCollisionSound(distate);
	}

	public void OnChangeCollisionSound(DisassembleState distate) {
		
		// Each Disassembled notification moves to the next clip. For example, with two entries the
		// first two notifications pick entries 0 and 1, and a third changes nothing.
		if(distate == DisassembleState.Disassembled && collisionIndex < collisionSounds.Length) {
			collisionSound = collisionSounds[collisionIndex];
			collisionIndex++;
		}
    	
	}

	public void OnCollisionEnter (Collision collision) {

		StartCoroutine(DoCollision(collision.collider.gameObject, collision.relativeVelocity.magnitude));
	}

    public void PerformCollision(GameObject colliderGameObject, float hitmag) {
        StartCoroutine(DoCollision(colliderGameObject, hitmag));
    }

	protected System.Collections.IEnumerator DoCollision (GameObject colliderGameObject, float hitmag) {

		// At the smallest passing hitmag the volume set below is about 0.1, and a hit of 10 plays
		// at full volume.
		if(!isColliding && collisionSound && hitmag > 1f && this.enabled) {

			float myMass= CalculateMass(gameObject);
			float theirMass = CalculateMass(colliderGameObject);

			// Drops hits from much lighter objects. With the default threshold 0.1 and this
			// object's mass at 20, anything under 2 makes no sound.
			if(theirMass < colliderSizeThreshold * myMass) {
				yield break;
			}

			isColliding = true;

            int soundCount = 0;
            // First frees slots whose owner is gone, then counts the slots playing the same clip,
            // matched by name.
            for (int i = 0; i < maxSounds; i++) {
                if (audioSources[i].source == null) {
                    audioSources[i].audioSource.name = "Collision sound";
                    audioSources[i].audioSource.GetComponent<AudioSource>().clip = null;
                }

                if (audioSources[i].audioSource.GetComponent<AudioSource>().clip && audioSources[i].audioSource.GetComponent<AudioSource>().clip.name == collisionSound.name) {
                    soundCount++;
                }
            }

            Glass[] glasses = GetComponents<Glass>();
            // When this clip is already playing maxPerSound times, no sound plays but the glass is
            // still destroyed.
            if (soundCount >= maxPerSound) {
                foreach (Glass gl in glasses) {
                    if (gl) gl.DestroyGlass();
                }
                isColliding = false;
                yield break;
            }
            else {
                foreach (Glass gl in glasses) {
                    if (gl) gl.HideGlass();
                }
            }

            GameObject go = null;
            AudioSource audiosrc = null;
            CollisionInfo collInfo = null;
            for (int i = 0; i < maxSounds; i++) {
                if (audioSources[i].audioSource.GetComponent<AudioSource>().clip == null) {
                    go = audioSources[i].audioSource;
                    audiosrc = audioSources[i].audioSource.GetComponent<AudioSource>();
                    collInfo = audioSources[i];
                    break;
                }
            }

            // If all eight slots are busy, nothing plays, but the glass handling below still runs.
            if (go && audiosrc) {
                go.name = "Collision sound " + name;
                go.transform.position = transform.position;
                collInfo.source = gameObject;
                audiosrc.clip = collisionSound;
                audiosrc.volume = hitmag / 10f;
                audiosrc.rolloffMode = collisionRolloffMode;
                audiosrc.Play();

                // The slot stays taken for the whole clip, and isColliding stays set too, so this
                // object ignores further hits until the clip ends.
                yield return new WaitForSeconds(collisionSound.length);

                audiosrc.clip = null;
                go.name = "Collision sound";
                collInfo.source = null;
            }

            foreach (Glass gl in glasses) {
                if (gl) gl.DestroyGlass();
            }

            if(glasses.Length > 0) {
            	Glass glass = glasses[0];
            	// Only the first Glass decides whether the clip moves on, and it does so after
            	// DestroyGlass has run on all of them.
            	if(glass.broken && collisionIndex < collisionSounds.Length) {
					collisionSound = collisionSounds[collisionIndex];
					collisionIndex++;
				}
            }

			isColliding= false;
		}
	}

	private static float CalculateMass (GameObject gm) {

		// Climbs through consecutive parents that have Disassemble and weighs the topmost one, so
		// every part of an assembly gets the whole assembly's mass. It falls back to the
		// PrepRigidbody mass, then to 1.
		GameObject obj = gm;
		Transform parent = gm.transform.parent;

		while(parent) {
			Disassemble d = parent.GetComponent<Disassemble>();
			if(d) {
				obj = parent.gameObject;
				parent = obj.transform.parent;
			}  else {
				parent = null;
			}
		}

		Rigidbody r = obj.GetComponent<Rigidbody>();
		if(r) return r.mass;

		PrepRigidbody pr = obj.GetComponent<PrepRigidbody>();
		if(pr) return pr.mass;

		return 1f;
	}

	private static float CalculateVolume(GameObject gm) {

		GameObject obj = gm;
		Transform parent = gm.transform.parent;

		while(parent) {
			Disassemble d = parent.GetComponent<Disassemble>();
			if(d) {
				obj = parent.gameObject;
				parent = obj.transform.parent;
			}  else {
				parent = null;
			}
		}

		// Adds up the world bounding-box volumes of every collider under that root, so overlapping
		// colliders count twice.
		Collider[] cs = obj.GetComponentsInChildren<Collider>();
		float vol = 0f;
		foreach(Collider c in cs) {
			vol += c.bounds.size.x * c.bounds.size.y * c.bounds.size.z;
		}

		return vol;
	}

}
