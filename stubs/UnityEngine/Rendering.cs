// Stand-in for the engine's camera, renderer, effects and UI, not the engine: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Camera : Component
{
    public float fieldOfView = 60;
    public int pixelWidth = 1920, pixelHeight = 1080;

    // Pixels from the bottom-left corner; z is the depth along the camera's forward.
    public Vector3 WorldToScreenPoint(Vector3 p)
    {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
        float focal = pixelHeight / 2 / MathF.Tan(fieldOfView / 2 * MathF.PI / 180);
        return new(pixelWidth / 2 + local.x * focal / local.z, pixelHeight / 2 + local.y * focal / local.z, local.z);
    }
}

public class Renderer : Component
{
    public Material material = new Material();
    // In front of any camera of the scene and inside its screen.
    public bool isVisible => this != null && gameObject.activeSelf && Engine.Active<Camera>().Select(c => (c, s: c.WorldToScreenPoint(transform.position)))
        .Any(v => v.s.z > 0 && v.s.x >= 0 && v.s.x <= v.c.pixelWidth && v.s.y >= 0 && v.s.y <= v.c.pixelHeight);
}

public class Material
{
    Dictionary<string, float> floats = new();
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}

public class ParticleSystem : Component
{
    public bool isPlaying;
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}
