// Does MelonLoader's part, and no more: loads the mod, registers it beside other melons, and
// runs it frame by frame with the input that a line of words sets on the stand-ins.
using System.Reflection;
using Il2CppScheduleOne;
using Il2CppScheduleOne.DevUtilities;
using Il2CppScheduleOne.PlayerScripts;
using MelonLoader;
using QuickZoom;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Host
{
    static MelonBase _mod;
    static PlayerCamera _camera;

    // Finds the mod through its assembly's MelonInfo, registers it and one melon for each other
    // name, then starts it and loads a scene.
    public static void Load(params string[] others)
    {
        var info = Assembly.Load("QuickZoom").GetCustomAttribute<MelonInfoAttribute>();
        _mod = (MelonBase)Activator.CreateInstance(info.SystemType);
        _mod.Info = info;
        _camera = new PlayerCamera();
        MelonBase.RegisteredMelons.Add(_mod);
        foreach (var name in others)
            MelonBase.RegisteredMelons.Add(new MelonMod { Info = new MelonInfoAttribute(typeof(MelonMod), name, "1.0.0") });
        _mod.OnInitializeMelon();
        _mod.OnSceneWasInitialized(0, "Main");
    }

    // One frame: the words of the line set its input, then OnUpdate runs once.
    public static void Frame(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Time.frameCount++;
        Keyboard.current = new Keyboard();
        Mouse.current = new Mouse();
        Mouse.current.scroll.value = new Vector2(0, words.Contains("up") ? 1 : words.Contains("down") ? -1 : 0);
        Cursor.visible = words.Contains("cursor");
        GameInput.IsTyping = words.Contains("typing");
        _camera.ActiveUIElementCount = words.Contains("ui") ? 1 : 0;
        PlayerSingleton<PlayerCamera>.Instance = words.Contains("nocam") ? null : _camera;
        if (words.Contains("aim")) AppDomain.CurrentDomain.SetData("EldeLio.GunAimFrame", Time.frameCount);
        foreach (var w in words)
        {
            var key = w.Split('=');
            if (key[0] is "press" or "hold")
            {
                var k = Keyboard.current[Enum.Parse<Key>(key[1], true)];
                k.isPressed = true;
                k.wasPressedThisFrame = key[0] == "press";
            }
        }
        if (words.Contains("scene")) _mod.OnSceneWasInitialized(0, "Main");
        if (words.Contains("toggle")) Console.WriteLine(Core.Toggle());
        _mod.OnUpdate();
        if (words.Contains("state")) Console.WriteLine(Core.State());
    }
}
