/*
 * Holds the player's progress in lists and tables that dialogue effects, quests and saves write. A
 * companion's visibility and usability come from its override when one is set, else from whether
 * it is unlocked; companions compare by reference.
 */
using System.Collections.Generic;

namespace BeastBreaker.Data {
    public class AvatarData {
        public int renownLevel;
        public List<CompanionData> unlockedCompanions = new List<CompanionData>();
        public List<CompanionData> upgradedCompanions = new List<CompanionData>();
        public List<CompanionData> selectedCompanions = new List<CompanionData>();
        public Dictionary<CompanionData, bool> companionVisibilityOverride = new Dictionary<CompanionData, bool>();
        public Dictionary<CompanionData, bool> companionUsabilityOverride = new Dictionary<CompanionData, bool>();
        /// <summary>
        /// All four rooms start at level 0, so every room has an entry before any music effect.
        /// </summary>
        public Dictionary<HomeBaseRoom, int> roomMusicLevels = new Dictionary<HomeBaseRoom, int>() {
            [HomeBaseRoom.Hearth] = 0, [HomeBaseRoom.Kitchen] = 0, [HomeBaseRoom.Forge] = 0, [HomeBaseRoom.Cellar] = 0
        };
        /// <summary>
        /// Biomes are kept by asset name, so IsBiomeUnlocked compares strings.
        /// </summary>
        public List<string> unlockedBiomes = new List<string>();
        public List<ExpeditionData> availableExpeditions = new List<ExpeditionData>();
        public List<QuestData> completedQuests = new List<QuestData>();

        public bool GetCompanionVisibility(CompanionData companion) {
            // Example: an unlocked companion with a false override is hidden; a locked one with a
            // true override is shown.
            return companionVisibilityOverride.TryGetValue(companion, out bool visible) ? visible : unlockedCompanions.Contains(companion);
        }

        public bool GetCompanionUsability(CompanionData companion) {
            return companionUsabilityOverride.TryGetValue(companion, out bool usable) ? usable : unlockedCompanions.Contains(companion);
        }

        public bool IsBiomeUnlocked(string biomeName) {
            return unlockedBiomes.Contains(biomeName);
        }
    }
}
