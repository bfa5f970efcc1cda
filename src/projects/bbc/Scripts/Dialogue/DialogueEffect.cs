/*
 * Changes applied when a script completes; a null nullable field or a null biome leaves that part
 * unchanged.
 */
using BeastBreaker.Data;

namespace BeastBreaker.Dialogue {
    public class DialogueEffect {
        public CompanionData companion;
        public bool unlock;
        public bool upgrade;
        public bool? visible;
        public bool? usable;
        public HomeBaseRoom room;
        public int? music;
        public BiomeData biome;
    }
}
