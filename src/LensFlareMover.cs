/*
 * Keeps this object at the offset from moveCamera captured at Start, so it moves with the camera
 * without rotating.
 */
using UnityEngine;

public class LensFlareMover : MonoBehaviour {
    public GameObject moveCamera;
    private Vector3 cameraOffset;

    void Start () {
        if (moveCamera) cameraOffset = transform.position - moveCamera.transform.position;
    }

    void Update ()
    {
        if (moveCamera) transform.position = moveCamera.transform.position + cameraOffset;
    }
}
