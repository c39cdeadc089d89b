/*
 * These tests build a fresh sortie, drive it with the same typed lines the host reads, and check
 * flight, HUD, cameras, radar, targeting, missiles, the menu and fuel through the objects Build
 * exposes. Scripts' exceptions are printed by the player loop, not raised, so two missile tests
 * point Console's error stream at a StringWriter and require it to stay empty.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in's player loop is static, so the tests share one class and run in turn.
public class JobTests
{
    /// <summary>
    /// The y Euler angle in degrees, from 0 to 360.
    /// </summary>
    static float Heading(Sortie s) => s.player.transform.eulerAngles.y;

    [Fact]
    public void FlyTheAircraft()
    {
        var s = Sortie.Build();
        // 100 steps with LeftShift held, then one released step.
        s.Play("100 LeftShift");
        FlightSystem f = s.flight;
        Assert.True(f.forwardSpeed > 100);
        // The ray starts one unit below the aircraft; the ground's top is at 0.
        Assert.Equal(s.player.transform.position.y - 1, f.altitude, 0.5);
        // The expected HUD turns m/s into knots with × 3.6 / 1.852 and metres into feet with ×
        // 3.281.
        Assert.Equal($"Throttle        50%\nSpeed          {f.forwardSpeed * 3.6f / 1.852:F0}Kn\nAltitude       {f.altitude * 3.281f:F0}ft\nFuel           4980lb\n\n\n", f.hud.text);
        s.Play("20 E");
        Assert.InRange(Heading(s), 1, 90);
    }

    [Fact]
    public void ChaseCameraFollowsAndOrbits()
    {
        var s = Sortie.Build();
        s.Play("50");
        Transform cam = s.chaseCam.transform, player = s.player.transform;
        Assert.True(Vector3.Distance(cam.position, player.Find("pos").position) < 15);
        Assert.Equal(player.forward, cam.forward);
        // Input is set directly and a single Engine.Step is run, because Play would release the
        // mouse before the check.
        Input.Hold(KeyCode.Mouse0);
        Input.SetAxis("Mouse X", 10);
        Engine.Step();
        Assert.True(Vector3.Distance(cam.forward, player.forward) > 0.3);
        // Play("0") releases everything and steps once, after which the camera must line up with
        // the aircraft again.
        s.Play("0");
        Assert.Equal(player.forward, cam.forward);
    }

    [Fact]
    public void RadarFaceTurnsWithHeading()
    {
        var s = Sortie.Build();
        s.Play("50 E");
        Assert.InRange(Heading(s), 1, 90);
        Assert.Equal(Heading(s), s.radarFace.transform.eulerAngles.z, 0.01);
    }

    [Fact]
    public void RadarCameraLooksDownFromAbove()
    {
        var s = Sortie.Build();
        s.Play("50 E");
        Transform cam = s.radarCam.transform;
        Vector3 gap = cam.position - s.player.transform.position, top = cam.up;
        // At least 50 above, within 30 sideways (900 is 30²), and looking almost straight down.
        Assert.True(gap.y > 50 && gap.x * gap.x + gap.z * gap.z < 900 && cam.forward.y < -0.999);
        // Its picture's top points along the heading before this step's turn.
        Assert.Equal(Heading(s), MathF.Atan2(top.x, top.z) * 180 / MathF.PI, 1.0);
    }

    [Fact]
    public void TargetAndLock()
    {
        var s = Sortie.Build();
        // A single step is enough to lock the enemy ahead. The enemy behind the camera gets no
        // visible crosshair.
        s.Play("1");
        TargetingSystem t = s.targeting;
        Assert.Same(s.enemies[0], t.lockedEnemy);
        Assert.Equal(t.lockColor, t.newCrosshair[0].GetComponent<Image>().color);
        Assert.Equal(t.activeColor, t.newCrosshair[1].GetComponent<Image>().color);
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(t.newCrosshair, c => c.activeSelf));
        // The lock stays after the enemy leaves the aim; a crosshair hides once its enemy is out of view.
        s.enemies[0].transform.position += new Vector3(0, 100, 0);
        // Moving the enemy back 3000 puts it at z = -1500, behind the camera.
        s.enemies[1].transform.position += new Vector3(0, 0, -3000);
        s.Play("0");
        Assert.Equal(t.activeColor, t.newCrosshair[0].GetComponent<Image>().color);
        Assert.Same(s.enemies[0], t.lockedEnemy);
        Assert.False(t.newCrosshair[1].activeSelf);
    }

    [Fact]
    public void FireMissilesInOrderAtNoLessThan100()
    {
        var s = Sortie.Build();
        var errors = new StringWriter();
        Console.SetError(errors);
        // With the aircraft stopped, the first missile's speed of exactly 100 tests the lower
        // bound named in the test, not a speed taken from the aircraft.
        s.player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        // No lock: F fires nothing.
        s.enemies[0].transform.position += new Vector3(0, 100, 0);
        s.Play("1 F");
        Assert.False(s.missiles[0].fired);
        s.enemies[0].transform.position -= new Vector3(0, 100, 0);
        s.Play("1 F");
        Assert.True(s.missiles[0].fired && !s.missiles[1].fired);
        Assert.Equal(100, s.missiles[0].speed);
        s.Play("1 F");
        s.Play("1 F");
        Assert.True(s.missiles[1].fired);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void MissileTurnsToTheLockedEnemyAndHits()
    {
        var s = Sortie.Build();
        var errors = new StringWriter();
        Console.SetError(errors);
        s.Play("30 Q");
        s.Play("1 F");
        s.Play("50");
        MissileSystem m = s.missiles[0], unfired = s.missiles[1];
        Assert.True(m.smoke.isPlaying);
        Assert.InRange(m.GetComponent<Rigidbody>().velocity.magnitude, 390, 400);
        // The unfired missile must still match its hardpoint after 51 steps of flight.
        Assert.Equal(unfired.aircraftHardpoint.transform.position, unfired.transform.position);
        s.Play("150");
        // The missile and the enemy ahead are both gone, and the off-aim enemy is untouched.
        Assert.True(m == null && s.enemies[0] == null && !s.targeting.newCrosshair[0].activeSelf && s.enemies[1] != null);
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void MissileStopsAndExplodesWithin5OfATargetItCannotTouch()
    {
        var s = Sortie.Build();
        s.Play("1 F");
        MissileSystem m = s.missiles[0];
        // The decoy has no collider, so the missile can only stop by getting close to it, not by
        // hitting it.
        m.enemy = new GameObject("Decoy").transform;
        m.enemy.position = s.player.transform.position + new Vector3(0, 0, 300);
        s.Play("100");
        Assert.True(Vector3.Distance(m.transform.position, m.enemy.position) < 5 && m.explosion.isPlaying && m != null);
        Assert.Equal(Vector3.zero, m.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void MenuShowsHidesAndQuits()
    {
        var s = Sortie.Build();
        s.Play("click ShowPanel");
        Assert.True(s.panel.activeSelf);
        s.Play("click HidePanel");
        Assert.False(s.panel.activeSelf);
        s.Play("click ExitGame");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void NoThrustWithEmptyTanksOrAboveTheCeiling()
    {
        var s = Sortie.Build();
        // Half a unit of fuel runs out within 10 steps, and the fuel must end at exactly 0.
        s.flight.fuel = 0.5f;
        s.Play("10 LeftShift");
        Assert.True(s.flight.fuel == 0 && s.flight.enginePower == 0);
        s = Sortie.Build();
        // A ceiling of 500 is below the starting height of 1000.
        s.flight.serviceCeiling = 500;
        s.Play("10 LeftShift");
        Assert.Equal(0, s.flight.enginePower);
    }

    /// <summary>
    /// Fuel spent by Play("0"), which runs one step with nothing held.
    /// </summary>
    static float Burn(Sortie s)
    {
        float before = s.flight.fuel;
        s.Play("0");
        return before - s.flight.fuel;
    }

    [Fact]
    public void ThrottleBandsBurnFuelAndSetTheGradient()
    {
        var s = Sortie.Build();
        Material flame = s.flight.afterburnerMat.material;
        // After 250 steps on LeftShift the throttle reads 100%, burning 0.8 a step.
        s.Play("250 LeftShift");
        Assert.StartsWith("Throttle        100%", s.flight.hud.text);
        Assert.Equal(0.8, Burn(s), 0.01);
        // 80 is the throttleAfterBurner value that Build serializes.
        Assert.Equal(-0.0045f * 80, flame.GetFloat("_Gradient"));
        s.Play("100 LeftControl");
        Assert.Equal(0.2, Burn(s), 0.01);
        Assert.Equal(0.35f, flame.GetFloat("_Gradient"));
        // 150 more LeftControl steps reach 0%, where nothing burns.
        s.Play("150 LeftControl");
        Assert.StartsWith("Throttle        0%", s.flight.hud.text);
        Assert.True(Burn(s) == 0 && flame.GetFloat("_Gradient") == 0.45f);
    }
}
