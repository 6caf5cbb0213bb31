/*
 * Scales global gravity by this object's Y scale once and never restores it.
 */
using UnityEngine;

public class GravityMultiplier : MonoBehaviour
{
	void Start ()
    {
        Physics.gravity *= transform.localScale.y;
	}
}
