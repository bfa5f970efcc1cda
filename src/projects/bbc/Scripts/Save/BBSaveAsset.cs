/*
 * An asset wrapping one save, such as the new-game state the test scene loads.
 */
using UnityEngine;

namespace BeastBreaker.Save {
    public class BBSaveAsset : ScriptableObject {
        public BBSave save;
    }
}
