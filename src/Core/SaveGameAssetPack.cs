/*
 * Asset-menu ScriptableObject listing the entries that SaveGameAssetProvider registers under
 * integer IDs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenmetro
{
    [CreateAssetMenu(menuName = "Fenmetro/SaveGameAssetPack")]
    public class SaveGameAssetPack : ScriptableObject
    {
        public List<SaveGameAsset> saveGameAssets = new List<SaveGameAsset>();
    }
}
