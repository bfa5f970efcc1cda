/*
 * A companion asset whose id is its asset name.
 */
using UnityEngine;

namespace BeastBreaker.Data {
    public class CompanionData : ScriptableObject {
        public string id => name;
    }
}
