/*
 * Needs renown of at least renown, plus the expedition biome and selected companion where these
 * are not null.
 */
using BeastBreaker.Data;

namespace BeastBreaker.Dialogue {
    public class DialogueCondition {
        public int renown;
        public BiomeData biome;
        public CompanionData companion;
    }
}
