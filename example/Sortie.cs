// The host's part: engine scenes are not written, so this builds the scene in code, runs the
// stand-in's player loop from typed input and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the objects that Build makes so that Play can drive frames and Screen can report on them.
/// Build clears the engine's object list, so only the newest Sortie's scene is live.
/// </summary>
public class Sortie
{
    public GameObject player, chaseCam, radarCam, radarFace, panel;
    public FlightSystem flight;
    public TargetingSystem targeting;
    public GameObject[] enemies;
    public List<MissileSystem> missiles;
    public Menu menu;

    /// <summary>
    /// With a parent, x, y and z are an offset that follows the parent: Make("pos", 0, 5, -20, p)
    /// stays 5 above and 20 behind the player wherever it flies.
    /// </summary>
    static GameObject Make(string name, float x, float y, float z, GameObject parent = null)
    {
        var o = new GameObject(name);
        o.transform.parent = parent?.transform;
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    // The engine's serializer sets a script's fields by name, private [SerializeField] ones too.
    static void Serialize(object script, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            // GetField gives null for a misspelt name, so the chained SetValue throws. SetValue
            // also needs the value's exact field type, which is why every number here is written
            // as a float (100f, not 100).
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        }
    }

    public static Sortie Build()
    {
        // Lets a second Build, as each test does, start from an empty scene instead of adding to
        // the last one.
        Engine.objects.Clear();
        var s = new Sortie();
        // A box 10 tall centred at y = -5 puts the ground's top at 0, so a downward ray's distance
        // reads directly as height.
        Make("Ground", 0, -5, 0).AddComponent<BoxCollider>().size = new Vector3(100000, 10, 100000);

        GameObject p = s.player = Make("Player", 0, 1000, 0);
        p.tag = "Player";
        // The aircraft starts already flying at 100 along +z, 1000 above the ground.
        Serialize(p.AddComponent<Rigidbody>(), ("mass", 100f), ("angularDrag", 0.05f), ("velocity", new Vector3(0, 0, 100)));
        FlightSystem f = s.flight = p.AddComponent<FlightSystem>();
        Serialize(f, ("thrust", 3000f), ("liftFactor", 0.1f), ("fuel", 5000f), ("fuelEconomy", 36000f), ("serviceCeiling", 15000f),
            ("pitch", 2f), ("roll", 2f), ("yaw", 2f), ("dragIncreaseFactor", 0.0005f), ("airBrake", 0.5f), ("throttleAfterBurner", 80f),
            ("wheelRL", p.AddComponent<WheelCollider>()), ("wheelRR", p.AddComponent<WheelCollider>()), ("wheelF", p.AddComponent<WheelCollider>()),
            ("afterburnerMat", Make("Afterburner", 0, 0, -8, p).AddComponent<Renderer>()), ("hud", new GameObject("HUD").AddComponent<TextMeshProUGUI>()));
        // This child's world point starts at (0, 1005, -20), the same place the chase camera is
        // made below.
        Make("pos", 0, 5, -20, p);

        s.chaseCam = Make("Chase camera", 0, 1005, -20);
        Serialize(s.chaseCam.AddComponent<CamController>(), ("speed", 10f), ("rotationSpeed", 2f));
        s.radarCam = Make("Radar camera", 0, 1000, 0);
        s.radarCam.AddComponent<Camera>();
        s.radarCam.AddComponent<RadarCam>().speed = 5;
        s.radarFace = new GameObject("Radar face");
        s.radarFace.AddComponent<Radar>();

        var canvas = new GameObject("Canvas");
        var crosshair = new GameObject("Crosshair");
        crosshair.AddComponent<Image>();
        TargetingSystem t = s.targeting = canvas.AddComponent<TargetingSystem>();
        Serialize(t, ("cam", s.chaseCam.AddComponent<Camera>()), ("aim", Make("Aim", 960, 540, 0, canvas)), ("crosshair", crosshair),
            ("crosshairParent", canvas.transform), ("lockColor", new Color(1, 0, 0, 1)), ("activeColor", new Color(0, 1, 0, 1)));

        // On the chase camera's aim line, off it, and behind.
        s.enemies = new[] { Make("Enemy ahead", 0, 1005, 1500), Make("Enemy off aim", 300, 1005, 1500), Make("Enemy behind", 0, 1005, -1500) };
        // Each enemy gets a Renderer for visibility and a 20-unit box for rays and hits. Seen from
        // the chase camera at z = -20, the off-aim enemy is 1520 ahead, so it lands near x = 960 +
        // 300 × 935 / 1520 ≈ 1145 and stays on screen. The enemy behind has a negative depth and
        // is never visible.
        foreach (GameObject e in s.enemies)
        {
            e.tag = "Enemy";
            e.AddComponent<Renderer>();
            e.AddComponent<BoxCollider>().size = new Vector3(20, 20, 20);
        }

        // MissileLaunch and the Sortie share one list instance, so the missiles added below are in
        // both, in the same order.
        s.missiles = p.AddComponent<MissileLaunch>().missiles = new List<MissileSystem>();
        foreach (GameObject h in new[] { Make("Hardpoint", -3, -1, 0, p), Make("Hardpoint", 3, -1, 0, p) })
        {
            // Starts on its hardpoint, so the missiles' boxes never touch each other.
            GameObject o = Make("Missile " + (s.missiles.Count + 1), 0, 0, 0);
            // The missile has no parent, so the hardpoint's world point is copied once here, not
            // followed by the transform.
            o.transform.position = h.transform.position;
            o.AddComponent<Rigidbody>().useGravity = false;
            o.AddComponent<BoxCollider>();
            s.missiles.Add(o.AddComponent<MissileSystem>());
            // [^1] is the missile just added; missiles are named from 1, as "Missile 1" and
            // "Missile 2".
            Serialize(s.missiles[^1], ("missileTopSpeed", 400f), ("missileDrag", 0.0001f), ("acceleration", 1.05f), ("rotationForce", 5f),
                ("aircraftHardpoint", h), ("afterburner", Make("Flame", 0, 0, -1, o)), ("smoke", o.AddComponent<ParticleSystem>()),
                ("explosion", o.AddComponent<ParticleSystem>()), ("aircraft", f), ("targetedEnemy", t));
        }

        // The panel starts hidden, so a ShowPanel click is what makes it appear.
        s.panel = new GameObject("Menu panel");
        s.panel.SetActive(false);
        s.menu = new GameObject("Menu").AddComponent<Menu>();
        s.menu.menuPanel = s.panel;
        return s;
    }

    // "N [KEY ...] [AXIS=value ...]" holds them for N frames, then runs one frame with them released;
    // "click BUTTON" is what a menu button calls.
    public void Play(string line)
    {
        // Empty entries are dropped, so extra spaces between words are harmless.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A click needs exactly two words. A lone "click" falls through to int.Parse and throws a
        // FormatException.
        if (words.Length == 2 && words[0] == "click")
        {
            (typeof(Menu).GetMethod(words[1]) ?? throw new FormatException("no button " + words[1])).Invoke(menu, null);
            return;
        }
        // "0" holds nothing for no frames but still runs the release frame below, so every line
        // steps at least once: "100 LeftShift" runs 101 steps.
        int frames = int.Parse(words[0]);
        // Read every word before holding any, so a bad line holds nothing.
        foreach (Action hold in words.Skip(1).Select(Hold).ToArray())
        {
            hold();
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
        }
        // Held keys move to the released set, so GetKeyUp is true during the final step; axes go
        // back to 0.
        Input.ReleaseAll();
        Engine.Step();
    }

    /// <summary>
    /// Enum.Parse matches KeyCode names case-sensitively and throws for an unknown name.
    /// </summary>
    static Action Hold(string word)
    {
        string[] axis = word.Split('=');
        if (axis.Length == 1)
        {
            KeyCode key = Enum.Parse<KeyCode>(word);
            return () => Input.Hold(key);
        }
        float value = float.Parse(axis[1], CultureInfo.InvariantCulture);
        // A typed word can't contain a space, so "MouseX" stands for the "Mouse X" axis; other
        // axis names pass through unchanged.
        return () => Input.SetAxis(axis[0] == "MouseX" ? "Mouse X" : axis[0], value);
    }

    public string Screen()
    {
        Transform p = player.transform;
        // The HUD text is null until something sets it, and ?. turns that into an empty first line
        // instead of throwing.
        string screen = $"{flight.hud.text?.TrimEnd()}\nAircraft {p.position}, heading {p.eulerAngles.y:F1}, afterburner _Gradient "
            + $"{flight.afterburnerMat.material.GetFloat("_Gradient"):F2}\nChase camera {chaseCam.transform.position}\n"
            + $"Radar face {radarFace.transform.eulerAngles.z:F1}, radar camera {radarCam.transform.position}";
        // Pairs enemies[i] with newCrosshair[i] by index, and prints nothing about crosshairs
        // until the targeting script has made its array.
        for (int i = 0; i < enemies.Length && targeting.newCrosshair != null; i++)
        {
            GameObject e = enemies[i], c = targeting.newCrosshair[i];
            // ReferenceEquals ignores the engine's == override, so a destroyed enemy that is still
            // locked shows both ", locked" and ", destroyed".
            screen += $"\n{e.name}: crosshair " + (!c.activeSelf ? "hidden" : c.GetComponent<Image>().color == targeting.lockColor ? "lock colour" : "active colour")
                + (ReferenceEquals(targeting.lockedEnemy, e) ? ", locked" : "") + (e == null ? ", destroyed" : "");
        }
        foreach (MissileSystem m in missiles)
        {
            screen += $"\n{m.gameObject.name}: " + (m == null ? "destroyed" : !m.fired ? "on its hardpoint"
                : $"at {m.transform.position}, speed {m.GetComponent<Rigidbody>().velocity.magnitude:F0}"
                + (m.smoke.isPlaying ? ", smoke" : "") + (m.explosion.isPlaying ? ", explosion" : ""));
        }
        return screen + "\nMenu panel " + (panel.activeSelf ? "shown" : "hidden");
    }

    static void Main()
    {
        Sortie s = Build();
        string line;
        // ExitGame ends the program through Application.Quit; so does the end of input.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                s.Play(line);
                Console.WriteLine($"> {line}\n{s.Screen()}\n");
            }
            // The scripts' own exceptions stay in the player loop, so this is a line it can't read.
            catch (Exception e)
            {
                // Only the message is printed, and the loop goes on reading, so one bad line does
                // not end a session.
                Console.WriteLine($"can't read \"{line}\": {e.Message}");
            }
        }
    }
}
