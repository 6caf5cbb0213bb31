/*
 * Sets global physics gravity to this vector at Start and restores the earlier value when
 * destroyed.
 */
using UnityEngine;

public class Gravity : MonoBehaviour {
    public Vector3 gravity;
    private Vector3 oldgravity;

    void Start () {
        oldgravity = Physics.gravity;
        Physics.gravity = gravity;
    }

    void OnDestroy () {
        Physics.gravity = oldgravity;
    }
}
