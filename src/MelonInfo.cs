// How MelonLoader finds the mod: the assembly names its melon class.
using MelonLoader;

[assembly: MelonInfo(typeof(QuickZoom.Core), "Quick Zoom", "1.0.0")]
