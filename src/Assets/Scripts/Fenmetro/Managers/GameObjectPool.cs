/*
 * A fixed pool of prefab instances, created up front under parent and given the prefab's name.
 * GetItem returns the first live inactive object. If none is free, it advances a rotating index
 * and returns that object even though it is in use. The pool never activates or deactivates
 * objects itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenmetro
{
    public class GameObjectPool
    {
        private readonly List<GameObject> _objects = new List<GameObject>();
        private int _next;

        public GameObjectPool(GameObject prefab, int count, Transform parent)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject obj = UnityEngine.Object.Instantiate(prefab, parent);
                obj.name = prefab.name;
                _objects.Add(obj);
            }
        }

        public GameObject GetItem()
        {
            GameObject free = _objects.Find(obj => obj != null && !obj.activeSelf);
            if (free != null)
            {
                return free;
            }
            // An empty pool returns null here, which also keeps the modulo below from dividing by
            // zero.
            if (_objects.Count == 0)
            {
                return null;
            }
            // With 3 objects and _next at 0, successive busy calls return indices 1, 2, 0, 1, and
            // so on.
            _next = (_next + 1) % _objects.Count;
            return _objects[_next];
        }

        public void DoToEveryObject(Action<GameObject> action)
        {
            foreach (GameObject obj in _objects)
            {
                action(obj);
            }
        }

        public void Clear()
        {
            foreach (GameObject obj in _objects)
            {
                if (obj != null)
                {
                    UnityEngine.Object.Destroy(obj);
                }
            }
            _objects.Clear();
        }
    }
}
