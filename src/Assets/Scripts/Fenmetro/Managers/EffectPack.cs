/*
 * Asset that lists effect prefabs, each with a number of objects to pool, edited as a reorderable
 * array.
 */
using UnityEngine;
using Fenmetro;

namespace Fenmetro
{
    [CreateAssetMenu(menuName = "Fenmetro/EffectPack")]
    public class EffectPack : ScriptableObject
    {
        [System.Serializable] public class Effect
        {
            public GameObject resource;
            public int        numPoolesObjects;
        }
        [ReorderableArray]
        public Effect[] effectResources = new Effect[0];
    }
}
