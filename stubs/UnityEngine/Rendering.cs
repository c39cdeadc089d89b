// Stand-in for the engine's camera, renderer, effects and UI, not the engine: nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Camera : Component
{
    // 1920 by 1080 pixels with a view 60° tall: half the height over tan 30°.
    internal const float width = 1920, height = 1080, focal = height / 2 / 0.57735f;

    // Pixels from the bottom-left corner; z is the depth along the camera's forward.
    public Vector3 WorldToScreenPoint(Vector3 p)
    {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
        return new(width / 2 + local.x * focal / local.z, height / 2 + local.y * focal / local.z, local.z);
    }
}

public class Renderer : Component
{
    public Material material = new Material();
    // In front of any camera of the scene and inside its screen.
    public bool isVisible => this != null && gameObject.activeSelf && Engine.Active<Camera>().Select(c => c.WorldToScreenPoint(transform.position))
        .Any(s => s.z > 0 && s.x >= 0 && s.x <= Camera.width && s.y >= 0 && s.y <= Camera.height);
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
