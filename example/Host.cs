// The start: plays the part of the loader and the game, which do not run here, and prints what the
// plugin did. Usage: dotnet run --project example -- ITEM...
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using NorlaTia;
using UnityEngine;

public static class Host
{
    public static void Main(string[] args)
    {
        // The loader: finds the plugin class by its base and its attribute, and wakes it.
        Type type = Assembly.Load("NorlaTia").GetTypes().Single(plugin => plugin.IsSubclassOf(typeof(BaseUnityPlugin)) && plugin.GetCustomAttribute<BepInPlugin>() != null);
        BepInPlugin info = type.GetCustomAttribute<BepInPlugin>();
        Console.WriteLine($"Loading [{info.Name} {info.Version}]");
        GameObject loader = new GameObject(info.GUID);
        loader.AddComponent(type);
        loader.SendMessage("Awake");

        // The game's scene wakes, and the plugin's prefix edits it first.
        ZNetScene scene = Scene();
        scene.gameObject.SendMessage("Awake");
        PieceTable table = scene.m_prefabs[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        Console.WriteLine($"Hammer pieces: {string.Join(", ", table.m_pieces.Select(piece => piece.name))}");
        Piece locker = Launch.oreBasket.GetComponent<Piece>();
        Console.WriteLine($"Crafting station: {locker.m_craftingStation.name}");
        foreach (Piece.Requirement requirement in locker.m_resources)
        {
            Console.WriteLine($"Recipe: {requirement.m_amount} {requirement.m_resItem.name}{(requirement.m_recover ? ", recovered" : "")}");
        }
        foreach (Renderer renderer in locker.GetComponentsInChildren<Renderer>(true))
        {
            Console.WriteLine($"Shader of {renderer.name}: {renderer.material.shader?.name ?? "its own"}");
        }

        // A player places the locker and stores an item for each name given.
        locker.gameObject.SendMessage("Awake");
        locker.gameObject.SendMessage("Start");
        Inventory inventory = locker.GetComponent<Container>().m_inventory;
        foreach (string name in args)
        {
            inventory.AddItem(new ItemDrop.ItemData { m_dropPrefab = new GameObject(name) });
        }
        PrintShelf(locker.gameObject);
        if (args.Length > 0)
        {
            Console.WriteLine($"Taking out {args[0]}");
            inventory.RemoveItem(inventory.GetAllItems()[0]);
            PrintShelf(locker.gameObject);
        }

        // Unloading.
        loader.SendMessage("OnDestroy");
        Console.WriteLine($"Prefixes on ZNetScene.Awake after unloading: {Harmony.GetPatchInfo(AccessTools.Method(typeof(ZNetScene), "Awake"))?.Prefixes.Count ?? 0}");
    }

    // The prefabs that the plugin's prefix looks up, in a scene that has not woken yet.
    public static ZNetScene Scene()
    {
        GameObject workbench = new GameObject("piece_workbench");
        workbench.AddComponent<CraftingStation>();
        PieceTable table = new GameObject("_HammerPieceTable").AddComponent<PieceTable>();
        table.m_pieces.Add(workbench);
        GameObject hammer = Item("Hammer");
        hammer.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = table;
        GameObject stair = new GameObject("stone_stair");
        GameObject model = new GameObject("New");
        model.transform.SetParent(stair.transform);
        GameObject step = new GameObject("stair1");
        step.transform.SetParent(model.transform);
        step.AddComponent<Renderer>().material.shader = new Shader { name = "Custom/Piece" };
        ZNetScene scene = new GameObject("_NetScene").AddComponent<ZNetScene>();
        scene.m_prefabs.AddRange(new[] { hammer, stair, Item("Stone"), Item("Wood"), Item("LeatherScraps") });
        return scene;
    }

    private static GameObject Item(string name)
    {
        GameObject item = new GameObject(name);
        item.AddComponent<ItemDrop>();
        return item;
    }

    // Delivers a physics tick and gives, for each slot, the item it shows.
    public static string[] Shelf(GameObject locker)
    {
        locker.SendMessage("FixedUpdate");
        return locker.GetComponent<TopMetal>().shelfSlots.Select(slot => slot.transform.Cast<Transform>().FirstOrDefault(item => item.gameObject.activeSelf)?.name ?? "empty").ToArray();
    }

    private static void PrintShelf(GameObject locker)
    {
        string[] shelf = Shelf(locker);
        for (int i = 0; i < shelf.Length; i++)
        {
            Console.WriteLine($"Slot {i}: {shelf[i]}");
        }
    }
}
