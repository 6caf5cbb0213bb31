/*
 * Reparents the attached objects onto this rod the first time the linked movement exceeds
 * threshold. done prevents this from repeating.
 */
using UnityEngine;

[AddComponentMenu("Objects/Jigsaw Rod")]
public class JigsawRod : MonoBehaviour
{
	public GameObject[] attachedObjects;
	public float threshold;
	bool done;
	
	public void OnLinkedMovement(float distance)
	{
		if (distance > threshold && !done)
		{
			foreach (GameObject obj in attachedObjects)
			{
				obj.transform.parent = transform;
			}
			done = true;
		}
	}
}
