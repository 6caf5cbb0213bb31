/*
 * Destroys the apple once it overlaps the target collider while the blender blade runs. A
 * coroutine plays the child particles, hides the mesh after 1 second, removes the object 4 seconds
 * later and unlocks an achievement.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Objects/Apple")]
public class Apple : MonoBehaviour {
	
	public Blender blenderBlade;
	public GameObject targetCollider;
	
	protected void FixedUpdate() {

		if(blenderBlade.on) {
			if(targetCollider.GetComponent<Collider>().bounds.Intersects(GetComponent<Collider>().bounds)) {
				print("apple collide");
				StartCoroutine(AppleBlend());
				// Disabling stops FixedUpdate, so the coroutine starts only once.
				enabled = false;
			}
		}
	}
	
	private IEnumerator AppleBlend() {
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem system in systems) {
			if(system) {
				system.Play();
			}
		}
		yield return new WaitForSeconds(1f);
		GetComponent<Renderer>().enabled = false;
		yield return new WaitForSeconds(4f);
		Destroy(gameObject);
		AchievementManager.Instance.UnlockAchievement("APPLE");
	}
}
