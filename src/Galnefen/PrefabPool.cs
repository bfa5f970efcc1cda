/*
 * Reuses components by type: Spawn takes the first despawned item of type T, or a new one, and
 * lists it as spawned; DespawnAll hands every spawned item back for reuse.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;

namespace Galnefen {
    public class PrefabPool : MonoBehaviour {
        public List<MonoBehaviour> spawned = new List<MonoBehaviour>();
        private List<MonoBehaviour> despawned = new List<MonoBehaviour>();

        public T Spawn<T>() where T : MonoBehaviour, new() {
            T item = despawned.OfType<T>().FirstOrDefault() ?? new T();
            despawned.Remove(item);
            spawned.Add(item);
            return item;
        }

        public void DespawnAll() {
            despawned.AddRange(spawned);
            spawned.Clear();
        }
    }
}
