/*
 * Keeps this object at the offset from moveCamera captured at Start, so it moves with the camera
 * without rotating.
 */
using UnityEngine;

public class LensFlareMover : MonoBehaviour {
    public GameObject moveCamera;
    private Vector3 lensFlareDirection;

    void Start () {
        if (moveCamera) lensFlareDirection = transform.position - moveCamera.transform.position;
    }

    void Update ()
    {
        if (moveCamera) transform.position = moveCamera.transform.position + lensFlareDirection;
    }
}
