// Stand-in of the SteamVR plug-in 1.x: controller devices whose trigger and motion the host sets, written
// from the game's calls only.
using System.Collections.Generic;
using UnityEngine;

public static class SteamVR_Controller
{
    static readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();

    // One device per index, made on first use and kept.
    public static Device Input(int deviceIndex)
    {
        if (!devices.TryGetValue(deviceIndex, out Device device))
            devices[deviceIndex] = device = new Device();
        return device;
    }

    public class Device
    {
        // Host setters: the trigger held past its hair-trigger point, and the device's motion.
        public bool hairTrigger { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public bool GetHairTrigger()
        {
            return hairTrigger;
        }
    }
}
