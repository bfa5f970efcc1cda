/*
 * An open expedition; it has enough clues when it has no quest or cluesFound reaches the quest's
 * clues.
 */
namespace BeastBreaker.Data {
    public class ExpeditionData {
        public BiomeData biome;
        public BiomeData clueBiome;
        public QuestData quest;
        public int cluesFound;

        public bool HasFoundEnoughClues() {
            return quest == null || cluesFound >= quest.clues;
        }
    }
}
