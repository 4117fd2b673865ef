// Stand-in for the game's own types (Schedule I, under MelonLoader's Il2Cpp names), which are
// not run here: typing, the player singleton and the player camera, set from outside. The camera
// prints each call, so a run shows what the mod did.
using System.Globalization;

namespace Il2CppScheduleOne
{
    public static class GameInput
    {
        public static bool IsTyping { get; set; }
    }
}

namespace Il2CppScheduleOne.DevUtilities
{
    public static class PlayerSingleton<T> where T : class
    {
        public static T Instance { get; set; }
    }
}

namespace Il2CppScheduleOne.PlayerScripts
{
    public sealed class PlayerCamera
    {
        public int ActiveUIElementCount { get; set; }

        public void OverrideFOV(float fov, float lerpTime)
        {
            Console.WriteLine(string.Create(CultureInfo.InvariantCulture, $"camera: OverrideFOV({fov}, {lerpTime})"));
        }

        public void StopFOVOverride(float lerpTime)
        {
            Console.WriteLine(string.Create(CultureInfo.InvariantCulture, $"camera: StopFOVOverride({lerpTime})"));
        }
    }
}
