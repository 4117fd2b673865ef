/*
 * Zooms the player camera by overriding its field of view while a configured key is held or
 * toggled, and lets the scroll wheel tune the zoom between 8 and 50. OnInitializeMelon reads the
 * preferences once and may set _off for the whole session. OnUpdate then polls the keyboard each
 * frame, decides whether zoom is wanted, and starts, adjusts or ends the override. All state lives
 * in static fields shared with Stop and the debug helpers, and OnSceneWasInitialized clears the
 * flags between scenes.
 */
using System;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using UnityEngine;
using UnityEngine.InputSystem;

namespace QuickZoom;

/// <summary>
/// Press a key (Z) and the view zooms in (the camera's field of view). Scroll while zoomed to
/// change how far in. Press it again (or release it, when set to hold) and it goes back. Works wherever
/// nothing is typed or covering the screen (no phone, no menu), and stops on its own if either of those
/// comes up. It changes the FOV the game already has, never a game file.
/// </summary>
public sealed class Core : MelonMod
{
    private static MelonPreferences_Entry<string> _key;
    private static MelonPreferences_Entry<float> _start;
    private static MelonPreferences_Entry<bool> _hold;
    /// <summary>
    /// Parsed from _key only in OnInitializeMelon, so later edits to the preference are not
    /// re-read.
    /// </summary>
    private static Key _k = Key.Z;
    private static bool _zoomed;
    /// <summary>
    /// On/off state for press mode; hold mode clears it every frame.
    /// </summary>
    private static bool _toggled;
    private static bool _off;
    /// <summary>
    /// Current zoom FOV; only OnInitializeMelon sets it from StartFov, so scroll changes carry over
    /// between zooms and scenes.
    /// </summary>
    private static float _fov;

    public override void OnInitializeMelon()
    {
        var c = MelonPreferences.GetCategory("QuickZoom") ?? MelonPreferences.CreateCategory("QuickZoom", "Quick Zoom");
        _key = c.CreateEntry("Key", "Z", "Zoom key", "The key that zooms (a letter or key name, e.g. Z, X, C, V, B, LeftAlt, Mouse buttons not supported).");
        _start = c.CreateEntry("StartFov", 25f, "Zoom amount", "How far it zooms in when you press the key: the camera's field of view, 8 (far) to 50 (a little). The game's normal view is about 70.");
        _hold = c.CreateEntry("HoldToZoom", false, "Hold to zoom", "On: zoom only while you hold the key. Off (default): press once to zoom, press again to zoom out.");
        // Case-insensitive parse of the key name; an unknown name falls back to Z.
        if (!Enum.TryParse(_key.Value, true, out _k))
            _k = Key.Z;
        // An out-of-range StartFov is clamped, so 60 becomes 50 and 2 becomes 8.
        _fov = Mathf.Clamp(_start.Value, 8f, 50f);
        // A registered melon whose name matches the check switches the mod off for the session,
        // and OnUpdate then returns at once.
        foreach (var m in MelonBase.RegisteredMelons)
            if (m != null && m.Info != null && m != this && ((m.Info.Name == "Schedule 2.0") || (m.Info.Name ?? "").StartsWith("Schedule 2")))
            {
                _off = true;
                LoggerInstance.Msg("Schedule 2 is installed and has zoom built in, so Quick Zoom stays off.");
                break;
            }
        if (!_off)
            LoggerInstance.Msg("Quick Zoom on: press " + _k + " to zoom" + (_hold.Value ? " (hold)" : ", press again to zoom out") + ". Scroll while zoomed to change how far.");
    }

    public override void OnSceneWasInitialized(int buildIndex, string sceneName)
    {
        // Clears the flags so a new scene starts unzoomed and press mode needs a fresh key press.
        _zoomed = false;
        _toggled = false;
    }

    public override void OnUpdate()
    {
        if (_off)
            return;
        try
        {
            PlayerCamera cam = null;
            try { cam = PlayerSingleton<PlayerCamera>.Instance; } catch { }
            if (cam == null)
                return;
            var typing = false;
            try { typing = GameInput.IsTyping; } catch { }
            // Phone, menu, a customer or a note covering the screen, or the cursor freed: stop the zoom there.
            bool open = !typing && !Cursor.visible && cam.ActiveUIElementCount == 0;
            var kb = Keyboard.current;
            var keyPressed = false;
            var keyDown = false;
            // A failed read leaves both flags false, so the frame counts as no key activity.
            try { if (kb != null) { var kc = kb[_k]; keyPressed = kc.wasPressedThisFrame; keyDown = kc.isPressed; } } catch { }
            // Hold it down to zoom, or (the default) press the key on and press it off.
            bool want;
            if (_hold.Value)
            {
                want = open && keyDown;
                _toggled = false;
            }
            else
            {
                // Leaving the allowed state drops the toggle, so zoom does not come back on its
                // own once a menu closes.
                if (!open)
                    _toggled = false;
                else if (keyPressed)
                    _toggled = !_toggled;
                want = open && _toggled;
            }
            if (want)
            {
                // Scroll while zoomed: wheel up closes in, wheel down opens out. One range for both.
                float wheel = 0f;
                try
                {
                    var mse = Mouse.current;
                    if (mse != null)
                        wheel = mse.scroll.ReadValue().y;
                }
                catch { }
                float before = _fov;
                // Each wheel tick moves 3 degrees within 8 to 50: at 25, one tick up gives 22, and
                // at 8 it stays 8.
                if (wheel > 0.01f)
                    _fov = Mathf.Max(8f, _fov - 3f);
                else if (wheel < -0.01f)
                    _fov = Mathf.Min(50f, _fov + 3f);
                if (!_zoomed)
                {
                    _zoomed = true;
                    // The first zoomed frame eases in over 0.15; later scroll changes retarget
                    // over 0.06, and unchanged frames send nothing.
                    try { cam.OverrideFOV(_fov, 0.15f); } catch { }
                }
                else if (!Mathf.Approximately(before, _fov))
                {
                    try { cam.OverrideFOV(_fov, 0.06f); } catch { }
                }
            }
            else if (_zoomed)
            {
                Stop();
            }
        }
        catch { }
    }

    private static void Stop()
    {
        _zoomed = false;
        // Eases back over 0.15 and tolerates a missing camera instance.
        try { PlayerSingleton<PlayerCamera>.Instance?.StopFOVOverride(0.15f); } catch { }
    }

    /// <summary>Debug: zoom state.</summary>
    public static string State() => "off " + _off + ", zoomed " + _zoomed + ", fov " + _fov + ", key " + _k;
    /// <summary>Debug: toggle the zoom as if you had pressed the key.</summary>
    public static string Toggle()
    {
        // Hold mode clears this on the next frame, and press mode only zooms while open is true.
        _toggled = !_toggled;
        return "toggled " + _toggled;
    }
}
