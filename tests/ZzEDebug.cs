using UnityEngine;
using Xunit;
using Xunit.Abstractions;
public class ZzEDebug : Scene
{
    readonly ITestOutputHelper o;
    public ZzEDebug(ITestOutputHelper o) { this.o = o; }
    [Fact]
    public void Stall()
    {
        GameObject go = Make("plane");
        go.AddComponent<PrepRigidbody>();
        Airplane plane = go.AddComponent<Airplane>();
        plane.prerequisites = new Disassemble[0]; plane.leftAilerons = plane.rightAilerons = plane.spoilers = new GameObject[0];
        plane.steering = plane.rudder = plane.leftRearAileron = plane.rightRearAileron = Make("r");
        plane.ground = Make("ground");
        plane.ground.AddComponent<MeshRenderer>().material = new Material(Shader.Find("ground"));
        plane.topSpeed = 10; plane.accelerationMultiplier = 5; plane.forwardDirection = Vector3.right;
        plane.v2Point = new Vector3(5, 0, 0);
        plane.takeOffCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(10, 0));
        plane.takeOffScaleX = 1; plane.takeOffScaleY = 0.1f; plane.takeOffVelocity = 8; plane.maxHeight = 3;
        plane.OnForwardArrow(0.1f);
        Host.RunFor(2.4f);
        o.WriteLine("y " + go.transform.position.y);
        plane.OnForwardArrow(0); plane.OnBackArrow(0.1f);
        for (int i = 0; i < 10; i++) { Host.Run(1); o.WriteLine(go.transform.position + " rb " + (go.GetComponent<Rigidbody>() != null)); }
    }
    [Fact]
    public void Dive()
    {
        GameObject go = Make("sub");
        go.transform.position = new Vector3(0, -4.8f, 0);
        go.AddComponent<PrepRigidbody>();
        go.AddComponent<Buoyancy>().waterLevel = 0;
        Submarine sub = go.AddComponent<Submarine>();
        GameObject l = Make("l", go.transform); l.AddComponent<BoxCollider>();
        sub.leftPropeller = new Submarine.Propeller { propeller = l.AddComponent<Disassemble>() };
        sub.rightPropeller = new Submarine.Propeller { propeller = sub.leftPropeller.propeller };
        sub.rudder = sub.leftPropeller.propeller; sub.prerequisites = new Disassemble[0];
        sub.divingPlanes = new GameObject[0]; sub.torpedoDoors = sub.torpedoTubes = new GameObject[0];
        sub.forwardDirection = Vector3.forward; sub.boatUpAxis = Vector3.up; sub.maxDepth = -5;
        sub.OnDescentArrow(1);
        for (int i = 0; i < 20; i++) { Host.Run(1); o.WriteLine(go.transform.position + " v " + go.GetComponent<Rigidbody>().velocity); }
    }
}
