/*
 * The start: builds a small level in code the way a scene would (a desk fan with a switch and three
 * required parts), loads it through the GameManager and plays it through the player's own input
 * path, a VR controller with ControllerGrabObject, on the engine stand-in.
 */
using System;
using UnityEngine;

public static class Program
{
    static GameObject controller;
    static SteamVR_Controller.Device device;

    public static void Main()
    {
        int partLayer = LayerMask.NameToLayer("ConcaveRehit");

        // The player's rig: a controller with its grab script and the tip that touches parts.
        GameObject rig = new GameObject("CameraRig");
        controller = new GameObject("Controller");
        controller.transform.SetParent(rig.transform, false);
        controller.AddComponent<SteamVR_TrackedObject>().index = SteamVR_TrackedObject.EIndex.Device1;
        GameObject tip = new GameObject("Tip");
        tip.transform.SetParent(controller.transform, false);
        controller.AddComponent<ControllerGrabObject>().sphereCast = tip.transform;
        device = SteamVR_Controller.Input((int)SteamVR_TrackedObject.EIndex.Device1);

        // The machine: a fan whose blade a switch turns on, held by a cover, a grille and a side panel.
        GameObject blade = new GameObject("Blade");
        blade.transform.position = new Vector3(0, 0, 2);
        Motor motor = blade.AddComponent<Motor>();
        motor.linkedRotationDirection = new Vector3(0, 0, 1);
        Disassemble cover = Part("Cover", new Vector3(0, 1, 0), 24, new Vector3(0, 1, 0), 0.5f, partLayer);
        Disassemble grille = Part("Grille", new Vector3(0, 0, 1), 60, new Vector3(0, 0, 1), 0.3f, partLayer);
        Disassemble panel = Part("Panel", new Vector3(1, 0, 0), 120, new Vector3(1, 0, 0), 0.4f, partLayer);
        GameObject button = Box("Switch", new Vector3(-1, 0, 0), partLayer);
        button.AddComponent<TouchAnim>();
        button.AddComponent<ButtonSwitch>().touchListeners = new[] { blade };

        Host.Run(1);
        GameManager gm = GameManager.GetInstance();
        gm.OnLoadLevel(0);
        Console.WriteLine("Level loaded: " + gm.GetParts() + " parts to take off");

        MoveTo(button.transform.position);
        Host.RunFor(2);
        Console.WriteLine("Switch touched: the fan is " + (motor.on ? "on" : "off") + ", blade at " + motor.GetVelocity() + " deg/s");

        TakeOff(cover, new Vector3(0, 1, 0));
        TakeOff(grille, new Vector3(0, 0, 1));
        TakeOff(panel, new Vector3(1, 0, 0));

        if (gm.IsLevelCompleted())
            Console.WriteLine("Level completed in " + gm.GetEndTimeString() + " with a score of " + gm.GetScore());
        Console.WriteLine("Best time saved: " + PlayerPrefsX.GetFloatArray("BestTimes", float.PositiveInfinity, GameManager.numberOfLevels)[0].ToString("0.00") + " s");
        Console.WriteLine("High score saved: " + PlayerPrefsX.GetIntArray("HiScores", 0, GameManager.numberOfLevels)[0]);
    }

    static GameObject Box(string name, Vector3 position, int layer)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        go.layer = layer;
        go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
        go.AddComponent<MeshRenderer>();
        return go;
    }

    static Disassemble Part(string name, Vector3 position, int vertices, Vector3 direction, float distance, int layer)
    {
        GameObject go = Box(name, position, layer);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[vertices] };
        go.AddComponent<PrepRigidbody>();
        go.AddComponent<TouchAnim>();
        Disassemble dis = go.AddComponent<Disassemble>();
        dis.constrainDirection = direction;
        dis.constrainDistance = distance;
        dis.constrainMandatory = true;
        return dis;
    }

    // The player reaches for the next part, which takes some seconds.
    static void MoveTo(Vector3 position)
    {
        controller.transform.position = position;
        Host.RunFor(20);
    }

    // Touches the part, holds the trigger and pulls along its way until it comes off, then lets go.
    static void TakeOff(Disassemble dis, Vector3 pull)
    {
        string name = dis.name;
        MoveTo(dis.transform.position);
        TouchAnim touch = dis.GetComponent<TouchAnim>();
        Console.WriteLine(name + " selected: " + (touch.GetSelected() ? touch.CurrentColor.r == 0 ? "green, it can be dragged" : "red, it can't be dragged" : "no"));

        device.hairTrigger = true;
        for (int i = 0; i < 100 && dis.GetDisassembleState() != DisassembleState.Disassembled; i++)
        {
            controller.transform.position += pull * 0.05f;
            Host.Run(1);
        }
        Console.WriteLine(name + " " + (dis.GetDisassembled() ? "came off at " : "is still on at ") + dis.transform.position);
        device.hairTrigger = false;
        Host.Run(1);

        GameManager gm = GameManager.GetInstance();
        Console.WriteLine("  parts left " + gm.GetParts() + ", score " + gm.GetScore() + ", time " + (gm.IsLevelCompleted() ? gm.GetEndTimeString() : gm.GetTimeString()));
    }
}
