/*
 * Maps two speed switches onto a Motor. Speed 1 sets 400 and turns the motor on or off. Speed 2
 * raises it to 800 with its own clip. Releasing speed 2 restores the speed 1 clip and calls
 * OnSpeed1(true), so the motor stays on.
 */
using UnityEngine;

[AddComponentMenu("Objects/HairDryer")]
public class HairDryer : MonoBehaviour
{
    public Motor motor;
    public AudioClip speed1Clip, speed2Clip;

    // Use this for initialization
    void Start()
    {

    }

    public void OnSpeed1(bool isOn)
    {
        motor.speed = 400f;
        if (isOn)
        {
            if (!motor.on)
            {
                motor.OnLinkedTouch(true);
            }
        }
        else
        {
            if (motor.on)
            {
                motor.OnLinkedTouch(false);
            }
        }
    }

    public void OnSpeed2(bool isOn)
    {
        if (isOn)
        {
            print("speed 2");
            motor.speed = 800f;
            motor.ChangePlayingClip(speed2Clip);
        }
        else
        {
            motor.ChangePlayingClip(speed1Clip);
            OnSpeed1(true);
        }
    }
}
