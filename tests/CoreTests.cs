using System.Reflection;
using MelonLoader;
using QuickZoom;
using UnityEngine;
using Xunit;

// Each test loads Core through the example's host, with the saved settings given, and runs
// frames of input; the camera stand-in and the mod's log print what happened. Core keeps its
// state in static fields, so the tests of this one class run one at a time and reset it first.
public sealed class CoreTests : IDisposable
{
    const string Cfg = "UserData/MelonPreferences.cfg";
    /// <summary>
    /// Collects all console output for the whole test, so later reads also include earlier frames.
    /// </summary>
    readonly StringWriter _out = new();
    readonly TextWriter _console = Console.Out;

    public CoreTests()
    {
        // Resets every non-public static field of Core: value types to their default (0, false),
        // references to null. Without this, state from an earlier test would carry over.
        foreach (var f in typeof(Core).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        // Host.Load adds to this static list, so old names such as a Schedule 2 entry would
        // otherwise keep Core off in later tests.
        MelonBase.RegisteredMelons.Clear();
        // Clears any aim frame left by an earlier test, which could otherwise block input.
        AppDomain.CurrentDomain.SetData("EldeLio.GunAimFrame", null);
        Directory.CreateDirectory("UserData");
        // Removes saved settings, so a test that passes null settings gets the defaults.
        File.Delete(Cfg);
        Console.SetOut(_out);
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        File.Delete(Cfg);
    }

    string Run(string settings, string[] others, params string[] frames)
    {
        if (settings != null) File.WriteAllText(Cfg, "[QuickZoom]\n" + settings);
        Host.Load(others);
        foreach (var frame in frames) Host.Frame(frame);
        return _out.ToString();
    }

    /// <summary>
    /// Drops the 8-character "camera: " prefix and any trailing '\r', so "camera: OverrideFOV(25,
    /// 0.15)\r" becomes "OverrideFOV(25, 0.15)".
    /// </summary>
    static string[] Camera(string output) => output.Split('\n').Where(l => l.StartsWith("camera: ")).Select(l => l[8..].Trim()).ToArray();

    [Fact]
    public void Start_reads_the_saved_settings()
    {
        var output = Run("Key = \"leftalt\"\nStartFov = 60.0\nHoldToZoom = true\n", [], "hold=LeftAlt");
        Assert.Contains("[Quick Zoom] Quick Zoom on: press LeftAlt to zoom (hold).", output);
        Assert.Equal(["OverrideFOV(50, 0.15)"], Camera(output));
    }

    [Fact]
    public void Start_with_an_unknown_key_and_a_small_zoom_falls_back_to_Z_and_8()
    {
        var output = Run("Key = \"Banana\"\nStartFov = 2.0\n", [], "press=Z");
        Assert.Contains("press Z to zoom, press again to zoom out", output);
        Assert.Equal(["OverrideFOV(8, 0.15)"], Camera(output));
    }

    [Theory]
    [InlineData("Schedule 2.0")]
    [InlineData("Schedule 2 Beta")]
    public void Stays_off_beside_Schedule_2(string other)
    {
        var output = Run(null, [other], "press=Z", "press=Z up");
        Assert.Contains("Schedule 2 is installed and has zoom built in, so Quick Zoom stays off.", output);
        Assert.DoesNotContain("Quick Zoom on", output);
        Assert.Empty(Camera(output));
    }

    [Fact]
    public void Stays_on_beside_another_mod()
    {
        var output = Run(null, ["Schedule 1 Extras"], "press=Z");
        Assert.Contains("Quick Zoom on", output);
        Assert.Equal(["OverrideFOV(25, 0.15)"], Camera(output));
    }

    [Fact]
    public void Toggle_zooms_on_one_press_and_out_on_the_next()
    {
        // A plain hold has wasPressedThisFrame false, so only the two presses act.
        var output = Run(null, [], "press=Z", "", "hold=Z", "press=Z", "");
        Assert.Equal(["OverrideFOV(25, 0.15)", "StopFOVOverride(0.15)"], Camera(output));
    }

    [Fact]
    public void Hold_zooms_while_held_and_releases_once_per_zoom()
    {
        // The second "ui" frame sends nothing, and neither does the last empty frame: each zoom is
        // released only once.
        var output = Run("HoldToZoom = true\n", [], "hold=Z", "press=Z", "hold=Z ui", "hold=Z ui", "hold=Z", "", "");
        Assert.Equal(["OverrideFOV(25, 0.15)", "StopFOVOverride(0.15)", "OverrideFOV(25, 0.15)", "StopFOVOverride(0.15)"], Camera(output));
    }

    [Fact]
    public void Scroll_changes_the_zoom_and_the_level_carries_to_the_next_zoom()
    {
        // Each scroll step moves 25 to 22 to 19 and back to 22, and the next zoom starts at 22.
        var output = Run(null, [], "press=Z", "up", "up", "down", "", "press=Z", "up", "press=Z");
        Assert.Equal(["OverrideFOV(25, 0.15)", "OverrideFOV(22, 0.06)", "OverrideFOV(19, 0.06)", "OverrideFOV(22, 0.06)",
            "StopFOVOverride(0.15)", "OverrideFOV(22, 0.15)"], Camera(output));
    }

    [Theory]
    [InlineData("StartFov = 10.0", "up", "OverrideFOV(8, 0.06)")]
    [InlineData("StartFov = 48.0", "down", "OverrideFOV(50, 0.06)")]
    public void Scroll_stops_at_the_ends_and_sends_only_changes(string start, string scroll, string moved)
    {
        var output = Run(start + "\n", [], "press=Z", scroll, scroll, "");
        // Skips the first zoom-in; the second scroll at the end of the range sends nothing.
        Assert.Equal(moved, Assert.Single(Camera(output)[1..]));
    }

    [Theory]
    [InlineData("typing")]
    [InlineData("cursor")]
    [InlineData("ui")]
    [InlineData("aim")]
    public void A_block_releases_the_zoom_and_drops_the_toggle(string block)
    {
        // The press made while blocked is ignored, so no new zoom follows.
        var output = Run(null, [], "press=Z", block, "", "", "", "", block + " press=Z", "", "", "", "");
        Assert.Equal(["OverrideFOV(25, 0.15)", "StopFOVOverride(0.15)"], Camera(output));
    }

    [Fact]
    public void An_aim_frame_blocks_for_3_frames_and_only_as_an_int()
    {
        // The press on frame 4 is still blocked, so frame 5 zooms in and frame 6 zooms out.
        var output = Run(null, [], "aim", "", "", "press=Z", "press=Z", "press=Z");
        Assert.Equal(["OverrideFOV(25, 0.15)", "StopFOVOverride(0.15)"], Camera(output));

        // Stored as a long for the current frame, the value is ignored and the press zooms in.
        AppDomain.CurrentDomain.SetData("EldeLio.GunAimFrame", (long)Time.frameCount);
        Host.Frame("press=Z");
        Assert.Equal("OverrideFOV(25, 0.15)", Camera(_out.ToString())[^1]);
    }

    [Fact]
    public void A_frame_without_a_player_camera_is_skipped()
    {
        // The "typing nocam" frame is skipped entirely, so the zoom is not released.
        var output = Run(null, [], "press=Z nocam", "", "press=Z", "nocam", "typing nocam", "");
        Assert.Equal(["OverrideFOV(25, 0.15)"], Camera(output));
    }

    [Fact]
    public void A_scene_load_clears_the_zoom_flags()
    {
        // The second press zooms in again instead of out, and no release is sent for the scene
        // load.
        var output = Run(null, [], "press=Z", "scene", "", "press=Z");
        Assert.Equal(["OverrideFOV(25, 0.15)", "OverrideFOV(25, 0.15)"], Camera(output));
    }

    [Fact]
    public void Outside_callers_read_the_state_and_flip_the_toggle()
    {
        // Loads without frames, so the toggle only takes effect on the next frame.
        Run(null, []);
        Assert.Equal("toggled True", Core.Toggle());
        Host.Frame("");
        Assert.Equal("off False, zoomed True, fov 25, key Z", Core.State());
        Assert.Equal(["OverrideFOV(25, 0.15)"], Camera(_out.ToString()));
    }
}
