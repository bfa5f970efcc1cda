/*
 * A fieldless asset; biomes are told apart by reference or name.
 */
using UnityEngine;

namespace BeastBreaker.Data {
    public class BiomeData : ScriptableObject { }
}
