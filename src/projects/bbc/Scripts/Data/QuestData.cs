/*
 * A quest asset: biomes, clues needed, the quest required before it is offered, and a chained
 * quest.
 */
using UnityEngine;

namespace BeastBreaker.Data {
    public class QuestData : ScriptableObject {
        public BiomeData biome;
        public BiomeData clueBiome;
        public int clues;
        public QuestData requiredQuest;
        public QuestData chainedQuest;
    }
}
