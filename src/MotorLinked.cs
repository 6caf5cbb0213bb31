//this script must be attached to any object that will be linked to apply the rotation

using UnityEngine;

[AddComponentMenu("Objects/MotorLinked")]

//Handles the rotation of a linked motor

public class MotorLinked : MonoBehaviour
{

    public Vector3 linkedRotationDirection;
    private Vector3 linkedRotationMask;

    // Use this for initialization
    void Start()
    {
        float xmask = linkedRotationDirection.x == 0 ? 1 : 0;
        float ymask = linkedRotationDirection.y == 0 ? 1 : 0;
        float zmask = linkedRotationDirection.z == 0 ? 1 : 0;
        linkedRotationMask = new Vector3(xmask, ymask, zmask);
    }

    // Apply a rotation to this game object.
    public void OnLinkedMotor(float rotationAngle)
    {
        var euler = transform.localEulerAngles;
        euler = Vector3.Scale(euler, linkedRotationMask) + rotationAngle * linkedRotationDirection;
        transform.localEulerAngles = euler;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
