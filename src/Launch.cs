/*
 * Plugin entry point that loads the embedded shelf prefab at startup and then applies Harmony
 * patches. The prefix patch runs before the scene's Awake and registers that prefab both in the
 * scene's prefab list and in the hammer's build-piece table. Before registering, it sets a
 * workbench as the crafting station, borrows the stone stair's shader, and sets a three-item cost.
 * Loading must come before patching, because the prefix reads the static prefab field.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace NorlaTia
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public partial class Launch : BaseUnityPlugin
    {
        public const string PluginGUID = "brivovel.beldevio.NorlaTia";
        public const string PluginName = "NorlaTia";
        public const string PluginVersion = "1.0.1";
        /// <summary>
        /// The Harmony instance is keyed by the plugin GUID, so UnpatchSelf in OnDestroy removes
        /// only the patches this instance applied.
        /// </summary>
        private readonly Harmony harmony = new Harmony(PluginGUID);

        private static AssetBundle assetBundle;
        /// <summary>
        /// Filled by LoadPrefabs during init and read by the ZNetScene prefix; it is null until the
        /// bundle has loaded.
        /// </summary>
        public static GameObject oreBasket;
        
        private void Awake()
        {
            init();
        }
        private void init()
        {
            // Runs before PatchAll so oreBasket is already set when the prefix first fires.
            LoadAllAssetBundles();
            harmony.PatchAll();
            
        }

        private void OnDestroy()
        {
            harmony.UnpatchSelf();
        }
        

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        public static class ZNetScene_Awake_Patch
        {
            public static void Prefix(ZNetScene __instance)
            {
                if (__instance == null)
                {
                    return;
                }
                // Prefabs are located by exact object name, and the hammer's shared item data
                // holds the piece table its build pieces come from.
                GameObject hammerGO = __instance.m_prefabs.Find(x => x.name == "Hammer");
                ItemDrop hamDrop = hammerGO.GetComponent<ItemDrop>();
                PieceTable hammerTable = hamDrop.m_itemData.m_shared.m_buildPieces;
                Piece basketPiece = oreBasket.GetComponent<Piece>();

                if (hammerTable==null)
                {
                    Debug.Log($"Cant load piece table");
                }
                
                // The workbench used as the required station is taken from the hammer table's own
                // piece_workbench entry.
                basketPiece.m_craftingStation = hammerTable.m_pieces.Find(x => x.name == "piece_workbench").GetComponent<CraftingStation>();

                GameObject stoneStair = __instance.m_prefabs.Find(x => x.name == "stone_stair");
                // With isSpecific false, only the shader is swapped and each renderer keeps its
                // texture; renderers named "model" are left untouched.
                editPieceShader(oreBasket, stoneStair, false);

                // Cost is 30 Stone, 10 Wood and 20 LeatherScraps, each flagged as recoverable.
                List<Piece.Requirement> resources = new List<Piece.Requirement>();
                Piece.Requirement res = new Piece.Requirement();
                res.m_amount = 30;
                res.m_recover = true;
                res.m_resItem = __instance.m_prefabs.Find(x => x.name == "Stone").GetComponent<ItemDrop>();
                Piece.Requirement res1 = new Piece.Requirement();
                res1.m_amount = 10;
                res1.m_recover = true;
                res1.m_resItem = __instance.m_prefabs.Find(x => x.name == "Wood").GetComponent<ItemDrop>();
                Piece.Requirement res2 = new Piece.Requirement();
                res2.m_amount = 20;
                res2.m_recover = true;
                res2.m_resItem = __instance.m_prefabs.Find(x => x.name == "LeatherScraps").GetComponent<ItemDrop>();
                    
                resources.Add(res);
                resources.Add(res1);
                resources.Add(res2);

                basketPiece.m_resources = resources.ToArray();
                // The piece-table add happens only when no entry with the prefab's name exists, so
                // a repeated run of the prefix does not list the piece twice.
                GameObject existing = hammerTable.m_pieces.Find(x => x.name == oreBasket.name);
                __instance.m_prefabs.Add(oreBasket);
                if (existing == null)
                {
                    hammerTable.m_pieces.Add(oreBasket);
                }
            }
        }
    }
    [Serializable]
    public partial class TopMetal : MonoBehaviour
    {
        /// <summary>
        /// These references are filled at runtime by Start and FixedUpdate in the other part of
        /// this class.
        /// </summary>
        public Container container;
        public Piece piece;
        public ZNetView znet;
        public Inventory inventory;

    }
}
