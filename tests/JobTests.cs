/*
 * Tests the NorlaTia plugin under xUnit by giving each test a fresh GameObject whose Launch
 * component is woken in the constructor and sent OnDestroy in Dispose. Harmony's prefix on
 * ZNetScene.Awake is therefore present during one test at a time. Tests build scenes with
 * Host.Scene, deliver engine messages by SendMessage and inspect the static Launch.oreBasket
 * prefab. Prefixes reports which Harmony ids own prefixes on that method.
 */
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
    /// <summary>
    /// ZNetScene.Awake is private, and AccessTools.Method finds it regardless of visibility.
    /// </summary>
    private static readonly MethodBase sceneAwake = AccessTools.Method(typeof(ZNetScene), "Awake");
    private readonly GameObject plugin = new GameObject("plugin");

    public JobTests()
    {
        plugin.AddComponent<Launch>();
        plugin.SendMessage("Awake");
    }

    public void Dispose() => plugin.SendMessage("OnDestroy");

    /// <summary>
    /// Owners are Harmony ids, so the plugin's prefix appears as Launch.PluginGUID.
    /// </summary>
    private static string[] Prefixes() => Harmony.GetPatchInfo(sceneAwake).Prefixes.Select(patch => patch.owner).ToArray();

    [Fact]
    public void PluginLoadTakesTheLockerFromTheBundleAndPatchesTheScene()
    {
        Assert.Equal("metalShed", Launch.oreBasket.name);
        Assert.NotNull(Launch.oreBasket.GetComponent<TopMetal>());
        Assert.Equal(new[] { Launch.PluginGUID }, Prefixes());
    }

    [Fact]
    public void SceneAwakePutsTheLockerInTheHammersTableOnceWithStationRecipeAndShader()
    {
        ZNetScene scene = Host.Scene();
        // Waking the scene twice checks that the prefix adds the locker only once, so the table
        // ends with the workbench and exactly one locker.
        scene.gameObject.SendMessage("Awake");
        scene.gameObject.SendMessage("Awake");
        PieceTable table = scene.m_prefabs[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        Piece locker = Launch.oreBasket.GetComponent<Piece>();
        Assert.Single(table.m_pieces, Launch.oreBasket);
        Assert.Contains(Launch.oreBasket, scene.m_prefabs);
        // table.m_pieces[0] is the workbench from Host.Scene, so the locker's station must be that
        // workbench's CraftingStation.
        Assert.Same(table.m_pieces[0].GetComponent<CraftingStation>(), locker.m_craftingStation);
        Assert.Equal(new[] { "30 Stone True", "10 Wood True", "20 LeatherScraps True" }, locker.m_resources.Select(requirement => $"{requirement.m_amount} {requirement.m_resItem.name} {requirement.m_recover}"));
        Assert.Equal("Custom/Piece", locker.GetComponentsInChildren<Renderer>(true).Last().material.shader.name);
    }

    [Fact]
    public void EditPieceShaderGivesTheOriginalsShaderOrPropertiesAndKeepsEachTexture()
    {
        GameObject stair = Host.Scene().m_prefabs[1];
        Material original = stair.transform.Find("New").Find("stair1").GetComponent<Renderer>().material;
        original.color = new Color(1, 0, 0, 1);
        original.mainTexture = new Texture();
        foreach (bool isSpecific in new[] { false, true })
        {
            // Each pass reloads the bundles before the renderers are given their own shader and
            // texture.
            Launch.LoadAllAssetBundles();
            Renderer[] renderers = Launch.oreBasket.transform.GetComponentsInChildren<Renderer>(true);
            var own = renderers.Select(renderer => (renderer.material.shader = new Shader(), renderer.material.mainTexture = new Texture())).ToArray();
            Launch.editPieceShader(Launch.oreBasket, stair, isSpecific);
            for (int i = 0; i < renderers.Length; i++)
            {
                Assert.Same(own[i].Item2, renderers[i].material.mainTexture);
                // With isSpecific false, every renderer except the one named model takes the
                // stair's shader; with true, each keeps its own shader and takes only the stair's
                // colour.
                Assert.Same(isSpecific || renderers[i].name == "model" ? own[i].Item1 : original.shader, renderers[i].material.shader);
                Assert.Equal(isSpecific ? original.color : default, renderers[i].material.color);
            }
        }
    }

    [Fact]
    public void ShelfShowsStoredItemsInReverseSlotsAndHidesWhatWentOut()
    {
        GameObject locker = Launch.oreBasket;
        locker.SendMessage("Awake");
        locker.SendMessage("Start");
        Inventory inventory = locker.GetComponent<Container>().m_inventory;
        foreach (string name in new[] { "CopperOre", "Stone", "Iron" })
        {
            inventory.AddItem(new ItemDrop.ItemData { m_dropPrefab = new GameObject(name) });
        }
        // Adding CopperOre, Stone and Iron shows Iron in slot 0 and CopperOre in slot 2, while
        // Stone appears in no slot.
        Assert.Equal(new[] { "Iron", "empty", "CopperOre", "empty" }, Host.Shelf(locker));
        // Removing CopperOre must hide its shelf copy on the FixedUpdate that Shelf delivers.
        inventory.RemoveItem(inventory.GetAllItems()[0]);
        Assert.Equal(new[] { "Iron", "empty", "empty", "empty" }, Host.Shelf(locker));
    }

    [Fact]
    public void UnloadRemovesOnlyThePluginsOwnPrefix()
    {
        Harmony other = new Harmony("other");
        other.Patch(sceneAwake, prefix: new HarmonyMethod(typeof(JobTests), nameof(OtherPrefix)));
        // This unloads early, and Dispose later sends OnDestroy a second time.
        plugin.SendMessage("OnDestroy");
        // Read before the other prefix is removed, so the result reflects only the plugin's
        // unload.
        string[] left = Prefixes();
        // Removed before the assertion so that a failure leaves no foreign prefix for later tests.
        other.UnpatchAll("other");
        Assert.Equal(new[] { "other" }, left);
    }

    private static void OtherPrefix()
    {
    }

    [Fact]
    public void BundleWithNoSuchResourceThrows()
    {
        // A resource name that matches nothing must throw rather than return null.
        Assert.Throws<InvalidOperationException>(() => Launch.GetAssetBundleFromResources("missing"));
    }
}
