// Stand-in for Unity's Input System, which is not run here: the keys by their Unity names,
// and a keyboard and mouse whose state for the frame is set from outside.
namespace UnityEngine.InputSystem;

public enum Key
{
    None,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
    LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta,
}

public sealed class KeyControl
{
    public bool wasPressedThisFrame { get; set; }
    public bool isPressed { get; set; }
}

public sealed class Keyboard
{
    readonly Dictionary<Key, KeyControl> _keys = new();
    public static Keyboard current { get; set; }
    public KeyControl this[Key key] => _keys.TryGetValue(key, out var k) ? k : _keys[key] = new KeyControl();
}

public sealed class Vector2Control
{
    public Vector2 value { get; set; }
    public Vector2 ReadValue() => value;
}

public sealed class Mouse
{
    public static Mouse current { get; set; }
    public Vector2Control scroll { get; } = new();
}
