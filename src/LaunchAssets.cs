/*
 * Loads the "topmetal" asset bundle embedded in the plugin assembly, takes the shelf prefab from
 * it and attaches TopMetal so every placed copy carries the display logic. It also provides a
 * helper that restyles a prefab's renderers using the material of an existing prefab's stair mesh.
 */
using System;
using UnityEngine;
using System.Reflection;
using System.Linq;

namespace NorlaTia
{
    public partial class Launch
    {
        public static AssetBundle GetAssetBundleFromResources(string filename)
        {
            var execAssembly = Assembly.GetExecutingAssembly();
            // Single throws unless exactly one embedded resource name ends with the given
            // filename.
            var resourceName = execAssembly.GetManifestResourceNames()
                .Single(str => str.EndsWith(filename));

            using (var stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                // The using block disposes the resource stream once LoadFromStream has returned
                // the bundle.
                return AssetBundle.LoadFromStream(stream);
            }
        }

        public static void LoadAllAssetBundles()
        {
            assetBundle = Launch.GetAssetBundleFromResources("topmetal");
            LoadPrefabs(assetBundle);
        }

        private static void LoadPrefabs(AssetBundle assetBundle)
        {
            oreBasket = assetBundle.LoadAsset<GameObject>("Assets/CustomItems/FoodBarrell/metalShed.prefab");
            oreBasket.AddComponent<TopMetal>();
        }
        public static void editPieceShader(GameObject piece, GameObject original, bool isSpecific = false)
        {
            // The original prefab must have a child "New" containing a renderer named "stair1",
            // whose shader and material are the source.
            Transform tr = original.transform.Find("New");
            Renderer stairRenderer = tr.Find("stair1").GetComponent<Renderer>();
            Shader sh = stairRenderer.material.shader;
            if (!isSpecific)
            {
                Renderer[] rend = piece.transform.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer rn in rend)
                {
                    if (rn.name != "model")
                    {
                        // The texture is saved before the shader change and reassigned afterwards,
                        // so the piece keeps its own look.
                        Texture texture = rn.material.mainTexture;
                        rn.material.shader = sh;
                        rn.material.mainTexture = texture;
                    }
                }
            }
            else
            {
                Renderer[] rend = piece.transform.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer rn in rend)
                {
                    Texture texture = rn.material.mainTexture;
                    // Specific mode copies every material property from the stair and then
                    // restores the piece's own main texture; unlike the other branch, it also
                    // covers renderers named "model".
                    rn.material.CopyPropertiesFromMaterial(stairRenderer.material);
                    rn.material.mainTexture = texture;
                }
            }
        }
    }
}
