using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the colliders of the dry spaces under water, such as a hull, that the fog leaves out.
/// </summary>
public class WaterFog : MonoBehaviour
{
	public List<Collider> subColliders = new List<Collider>();

	public void ClearSubColliders()
	{
		subColliders.Clear();
	}
}
