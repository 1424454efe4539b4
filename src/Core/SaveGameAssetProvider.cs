/*
 * Builds a two-way map between integer IDs and Unity assets from the configured packs, so a save
 * can store an asset as a number and resolve it back later. Each ID is a hash of the pack name and
 * the entry name joined by an underscore. Entries with no asset are logged and removed from their
 * pack. Lookups log an error and return null or 0 when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenmetro
{
    public class SaveGameAssetProvider : MonoBehaviour
    {
        public SaveGameAssetPack[] saveGameAssetPacks = new SaveGameAssetPack[0];

        private Dictionary<int, UnityEngine.Object> assetById = new Dictionary<int, UnityEngine.Object>();

        private Dictionary<UnityEngine.Object, int> idByAsset = new Dictionary<UnityEngine.Object, int>();

        void Awake()
        {
            foreach (SaveGameAssetPack saveGameAssetPack in saveGameAssetPacks)
            {
                // Removals are applied after the loop because removing from the list while
                // enumerating it would throw.
                List<SaveGameAsset> assetsToRemove = new List<SaveGameAsset>();
                foreach (SaveGameAsset saveGameAsset in saveGameAssetPack.saveGameAssets)
                {
                    if (saveGameAsset.asset == null)
                    {
                        Debug.LogWarning("Null SaveGameAsset " + saveGameAsset.name);
                        assetsToRemove.Add(saveGameAsset);
                        continue;
                    }

                    int hash = HHash.GetHash(saveGameAssetPack.name + "_" + saveGameAsset.name);
                    // A repeated hash or an asset already registered makes Add throw; the entry is
                    // logged and skipped, though if the first Add succeeded its ID stays mapped in
                    // assetById only.
                    try
                    {
                        assetById.Add(hash, saveGameAsset.asset);
                        idByAsset.Add(saveGameAsset.asset, hash);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error loading savegame asset '" + saveGameAsset.name + " ': " + e.Message);
                    }
                }

                foreach (SaveGameAsset assetToRemove in assetsToRemove)
                    saveGameAssetPack.saveGameAssets.Remove(assetToRemove);
            }
        }

        public T GetAsset<T>(int assetId) where T : UnityEngine.Object
        {
            if (!assetById.ContainsKey(assetId))
            {
                Debug.LogError("Missing SaveGameAsset with id " + assetId + " of type " + typeof(T));
                return null;
            }

            // Returns null without logging when the stored asset is not a T.
            return assetById[assetId] as T;
        }

        public int GetAssetID(UnityEngine.Object asset)
        {
            if (asset == null)
            {
                Debug.LogError("GetAssetID: null asset.");
                return 0;
            }

            if (!idByAsset.ContainsKey(asset))
            {
                Debug.LogError("Missing SaveGameAsset ID named " + asset.name + " of type " + asset.GetType());
                return 0;
            }

            return idByAsset[asset];
        }

    }
}
