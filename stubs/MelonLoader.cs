// Stand-in for MelonLoader, the host that loads the mod inside the game and is not run here.
// Only the members that QuickZoom and the example call. Saved preferences are read from
// UserData/MelonPreferences.cfg under the working folder, TOML as MelonLoader keeps them.
using System.Globalization;
using Tomlyn;
using Tomlyn.Model;

namespace MelonLoader;

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute(Type type, string name, string version) : Attribute
{
    public Type SystemType { get; } = type;
    public string Name { get; } = name;
}

public abstract class MelonBase
{
    public static readonly List<MelonBase> RegisteredMelons = new();
    public MelonInfoAttribute Info { get; set; }
    public MelonLogger LoggerInstance => new(Info?.Name);
    public virtual void OnInitializeMelon() { }
    public virtual void OnSceneWasInitialized(int buildIndex, string sceneName) { }
    public virtual void OnUpdate() { }
}

public class MelonMod : MelonBase { }

public sealed class MelonLogger(string name)
{
    public void Msg(string txt) => Console.WriteLine("[" + name + "] " + txt);
}

public static class MelonPreferences
{
    static readonly Dictionary<string, MelonPreferences_Category> Categories = new();
    public static MelonPreferences_Category GetCategory(string identifier) => Categories.GetValueOrDefault(identifier);
    public static MelonPreferences_Category CreateCategory(string identifier, string display_name) => Categories[identifier] = new(identifier);
}

public sealed class MelonPreferences_Category(string category)
{
    // The saved value is read when the entry is created; a missing file, category or entry keeps the default.
    public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T default_value, string display_name, string description)
    {
        var entry = new MelonPreferences_Entry<T> { Value = default_value };
        var path = Path.Combine("UserData", "MelonPreferences.cfg");
        if (File.Exists(path) && TomlSerializer.Deserialize<TomlTable>(File.ReadAllText(path)).TryGetValue(category, out var c)
            && c is TomlTable t && t.TryGetValue(identifier, out var v))
            entry.Value = (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        return entry;
    }
}

public sealed class MelonPreferences_Entry<T>
{
    public T Value { get; set; }
}
