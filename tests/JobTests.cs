using System;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using NorlaTia;
using UnityEngine;
using Xunit;

// One class, so that no two tests share Harmony's patches at the same time; each unloads the plugin.
public class JobTests : IDisposable
{
    private static readonly MethodBase sceneAwake = AccessTools.Method(typeof(ZNetScene), "Awake");
    private readonly GameObject plugin = new GameObject("plugin");

    public JobTests()
    {
        plugin.AddComponent<Launch>();
        plugin.SendMessage("Awake");
    }

    public void Dispose() => plugin.SendMessage("OnDestroy");

    private static string[] Prefixes() => Harmony.GetPatchInfo(sceneAwake)?.Prefixes.Select(patch => patch.owner).ToArray() ?? new string[0];

    [Fact]
    public void PluginLoadTakesTheLockerFromTheBundleAndPatchesTheScene()
    {
        Assert.Equal("metalShed", Launch.oreBasket.name);
        Assert.NotNull(Launch.oreBasket.GetComponent<TopMetal>());
        Assert.Equal(new[] { Launch.PluginGUID }, Prefixes());
    }
}
