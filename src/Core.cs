/*
 * Zooms the player camera by driving its field-of-view override from a per-frame check of a
 * configured key. OnInitializeMelon reads the preferences, parses the key name and clamps the
 * starting zoom. It also sets a shared off flag when another loaded mod with a matching name is
 * found, and OnUpdate does nothing while that flag is set. Each frame, OnUpdate decides whether
 * zoom is wanted, applies or adjusts the override, and calls Stop to release it when zoom ends.
 * Scene loads clear the zoom flags, and State and Toggle expose the shared static state to outside
 * callers.
 */
using MelonLoader;
using UnityEngine;
using UnityEngine.InputSystem;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.PlayerScripts;
using AppDomain = System.AppDomain;

namespace QuickZoom;

// Quick Zoom. Press a key (Z by default) and the view zooms in; press it again and it zooms back out.
// With "Hold to zoom" on, it zooms only for as long as you hold the key.
//
// It drives the player camera's FOV override.
//
// Scroll while zoomed to zoom further or back out. If Schedule 2 is loaded it already has zoom, so this
// stays off.
public sealed class Core : MelonMod
{
    static MelonPreferences_Entry<string> _key;
    static MelonPreferences_Entry<float> _start;
    static MelonPreferences_Entry<bool> _hold;
    static Key _k = Key.Z;
    /// <summary>
    /// True while this mod holds an active FOV override; it decides whether wanted zoom starts a
    /// new override or only nudges the current one.
    /// </summary>
    static bool _zoomed;
    static bool _toggled; // in toggle mode, whether the zoom has been switched on
    /// <summary>
    /// Set at most once, at startup, when a conflicting mod is found.
    /// </summary>
    static bool _off;
    /// <summary>
    /// Current zoom FOV, kept between 8 and 50 and carried across zooms, so a level changed by
    /// scrolling is reused the next time.
    /// </summary>
    static float _fov;

    public override void OnInitializeMelon()
    {
        var c = MelonPreferences.GetCategory("QuickZoom") ?? MelonPreferences.CreateCategory("QuickZoom", "Quick Zoom");
        _key = c.CreateEntry("Key", "Z", "Zoom key", "The key that zooms (a letter or key name, e.g. Z, X, C, V, B, LeftAlt, Mouse buttons not supported).");
        _start = c.CreateEntry("StartFov", 25f, "Zoom amount", "How far it zooms in when you press the key: the camera's field of view, 8 (far) to 50 (a little). The game's normal view is about 70.");
        _hold = c.CreateEntry("HoldToZoom", false, "Hold to zoom", "On: zoom only while you hold the key. Off (default): press once to zoom, press again to zoom out.");
        // An unknown key name falls back to Z; matching ignores case, so "leftalt" parses as
        // LeftAlt.
        if (!System.Enum.TryParse(_key.Value, true, out _k)) _k = Key.Z;
        // For example, a saved 5 becomes 8 and a saved 60 becomes 50.
        _fov = Mathf.Clamp(_start.Value, 8f, 50f);
        foreach (var m in MelonBase.RegisteredMelons)
            if (m != null && m.Info != null && m != this && ((m.Info.Name == "Schedule 2.0") || (m.Info.Name ?? "").StartsWith("Schedule 2")))
            {
                _off = true;
                LoggerInstance.Msg("Schedule 2 is installed and has zoom built in, so Quick Zoom stays off.");
                break;
            }
        if (!_off) LoggerInstance.Msg("Quick Zoom on: press " + _k + " to zoom" + (_hold.Value ? " (hold)" : ", press again to zoom out") + ". Scroll while zoomed to change how far.");
    }

    /// <summary>
    /// Only the flags are reset here, so a new scene starts unzoomed; no override is released.
    /// </summary>
    public override void OnSceneWasInitialized(int buildIndex, string sceneName) { _zoomed = false; _toggled = false; }

    public override void OnUpdate()
    {
        if (_off) return;
        try
        {
            PlayerCamera cam = null;
            // The lookup can throw before the player exists; that is treated as no camera and the
            // frame is skipped.
            try { cam = PlayerSingleton<PlayerCamera>.Instance; } catch { }
            if (cam == null) return;
            bool typing = false;
            try { typing = Il2CppScheduleOne.GameInput.IsTyping; } catch { }
            // Another mod stores the frame it last aimed on; while that is recent, stay out of its way.
            bool gun = false;
            try
            {
                object g = AppDomain.CurrentDomain.GetData("EldeLio.GunAimFrame");
                // For example, an aim stored at frame 100 blocks zoom through frame 103, and a
                // stored value that is not an int never blocks.
                gun = g is int i && Time.frameCount - i <= 3;
            }
            catch { }
            // With the cursor showing or a menu open, don't zoom.
            bool open = !typing && !Cursor.visible && cam.ActiveUIElementCount == 0 && !gun;
            var kb = Keyboard.current;
            bool pressed = false, held = false;
            // If the lookup fails, pressed and held stay false, which reads as no input.
            try { if (kb != null) { var k = kb[_k]; pressed = k.wasPressedThisFrame; held = k.isPressed; } } catch { }
            bool want;
            if (_hold.Value)
            {
                want = open && held;
                // Clearing this means a later switch to toggle mode starts unzoomed.
                _toggled = false;
            }
            else
            {
                // Any blocked frame turns the toggle off, so zoom does not come back by itself
                // once the block ends; a press counts only while open.
                if (!open) _toggled = false; else if (pressed) _toggled = !_toggled;
                want = open && _toggled;
            }
            if (want)
            {
                // Scroll while zoomed changes how far: up narrows the view more, down backs it out.
                float sy = 0f;
                try
                {
                    var ms = Mouse.current;
                    if (ms != null) sy = ms.scroll.ReadValue().y;
                }
                catch { }
                float before = _fov;
                // Each scroll step moves 3: from 25, scrolling up gives 22 and then 19, and
                // scrolling down from 49 stops at 50.
                if (sy > 0.01f) _fov = Mathf.Max(8f, _fov - 3f);
                else if (sy < -0.01f) _fov = Mathf.Min(50f, _fov + 3f);
                if (!_zoomed)
                {
                    _zoomed = true;
                    // Starting a zoom uses a 0.15 transition; later scroll changes use the shorter
                    // 0.06 below.
                    try { cam.OverrideFOV(_fov, 0.15f); } catch { }
                }
                else if (!Mathf.Approximately(before, _fov)) // nudge it to the new level
                {
                    try { cam.OverrideFOV(_fov, 0.06f); } catch { }
                }
            }
            else if (_zoomed)
            {
                // Reached only while zoomed, so the override is released once per zoom.
                Stop();
            }
        }
        catch { }
    }

    static void Stop()
    {
        _zoomed = false;
        // Looks the camera up again, and the null-conditional skips the release when there is no
        // player.
        try { PlayerSingleton<PlayerCamera>.Instance?.StopFOVOverride(0.15f); } catch { }
    }

    public static string State() => "off " + _off + ", zoomed " + _zoomed + ", fov " + _fov + ", key " + _k;
    // Flips the toggle switch and returns the new state.
    public static string Toggle()
    {
        // OnUpdate resets this in hold mode and on any blocked frame, so the flip has an effect
        // only in toggle mode while zoom is open.
        _toggled = !_toggled;
        return "toggled " + _toggled;
    }
}
