/*
 * Loads one Addressables asset by key through the shared I, logging an error that names the
 * description and key when the result is null, which it still returns.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

using System.Threading.Tasks;

namespace BeastBreaker.AssetManagement {
    public class AssetManager {
        public static readonly AssetManager I = new AssetManager();

        public async Task<T> Load<T>(string key, AssetGroup group, string description) where T : Object {
            T asset = await Addressables.LoadAssetAsync<T>(key).Task;
            if (asset == null) Debug.LogError($"Could not load the {description} '{key}'.");
            return asset;
        }
    }
}
