// Stand-in for the engine's physics, not the engine: point bodies, axis-aligned boxes, no contact response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Rigidbody : Component
{
    public float mass = 1;
    /// <summary>
    /// Unity gives angularDrag a default of 0.05. Here it starts at 0, so a body that is not given
    /// a value keeps spinning.
    /// </summary>
    public float drag, angularDrag;
    public Vector3 velocity, angularVelocity;
    public bool useGravity = true;
    internal Vector3 force, torque;

    public Vector3 position
    {
        get => transform.position;
        set => transform.position = value;
    }

    // Gathered for the next step.
    public void AddForce(Vector3 f) => force += f;
    public void AddTorque(Vector3 t) => torque += t;
}

public class Collider : Component
{
}

// Centred on its object, axis-aligned; the rotation is ignored.
public class BoxCollider : Collider
{
    public Vector3 size = new(1, 1, 1);
}

// Wheels are not simulated: the torque and steering are only held.
public class WheelCollider : Collider
{
    public float motorTorque, steerAngle;
}

public class Collision
{
    public Collider collider;
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }
}

public struct RaycastHit
{
    /// <summary>
    /// Only the distance is filled in; Unity's hit also carries the point, normal and collider.
    /// </summary>
    public float distance;
}

public static class Physics
{
    internal static HashSet<(BoxCollider, BoxCollider)> touching = new();

    // The nearest box the ray enters.
    public static bool Raycast(Ray ray, out RaycastHit hit)
    {
        hit.distance = float.MaxValue;
        foreach (BoxCollider box in Engine.Active<BoxCollider>())
        {
            Vector3 low = box.transform.position - box.size / 2, high = low + box.size;
            float near = float.MinValue, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float a = (low[i] - ray.origin[i]) / ray.direction[i], b = (high[i] - ray.origin[i]) / ray.direction[i];
                near = MathF.Max(near, MathF.Min(a, b));
                far = MathF.Min(far, MathF.Max(a, b));
            }
            if (near >= 0 && near <= far && near < hit.distance)
            {
                hit.distance = near;
            }
        }
        return hit.distance < float.MaxValue;
    }

    // One fixed step: move the bodies, then tell each pair of boxes that begins to overlap.
    internal static void Simulate()
    {
        float dt = Time.fixedDeltaTime;
        foreach (Rigidbody b in Engine.Active<Rigidbody>())
        {
            b.velocity += (b.force / b.mass + (b.useGravity ? new Vector3(0, -9.81f, 0) : Vector3.zero)) * dt;
            b.velocity *= Mathf.Max(0, 1 - b.drag * dt);
            b.angularVelocity += b.torque / b.mass * dt;
            b.angularVelocity *= Mathf.Max(0, 1 - b.angularDrag * dt);
            b.position += b.velocity * dt;
            // Angular velocity is in radians a second about its own axis, in world space.
            float turn = b.angularVelocity.magnitude * dt * 180 / MathF.PI;
            if (turn > 0)
            {
                b.transform.rotation = Quaternion.AngleAxis(turn, b.angularVelocity) * b.transform.rotation;
            }
            b.force = b.torque = Vector3.zero;
        }

        BoxCollider[] boxes = Engine.Active<BoxCollider>();
        var now = new HashSet<(BoxCollider, BoxCollider)>();
        for (int i = 0; i < boxes.Length; i++)
        {
            for (int j = i + 1; j < boxes.Length; j++)
            {
                BoxCollider a = boxes[i], b = boxes[j];
                if (!Overlap(a, b) || a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null)
                {
                    continue;
                }
                now.Add((a, b));
                if (!touching.Contains((a, b)))
                {
                    Engine.Send(a.gameObject.components.OfType<MonoBehaviour>(), "OnCollisionEnter", new Collision { collider = b });
                    Engine.Send(b.gameObject.components.OfType<MonoBehaviour>(), "OnCollisionEnter", new Collision { collider = a });
                }
            }
        }
        touching = now;
    }

    static bool Overlap(BoxCollider a, BoxCollider b)
    {
        Vector3 gap = a.transform.position - b.transform.position, reach = (a.size + b.size) / 2;
        return MathF.Abs(gap.x) < reach.x && MathF.Abs(gap.y) < reach.y && MathF.Abs(gap.z) < reach.z;
    }
}
