// Stand-in for BepInEx, the plugin loader, and for UnpatchSelf of HarmonyX, the Harmony that it
// ships: only the members that NorlaTia calls.
using System;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public string Version { get; } = Version;
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
    }
}

namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
