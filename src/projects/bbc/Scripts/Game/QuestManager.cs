/*
 * Keeps the avatar's quest expeditions in step with the QuestData assets, working on
 * GlobalGameData.I.avatarData, so NewGame must run first. SetupNewQuests opens an expedition for
 * each quest that is neither completed nor open and whose required quest is absent or completed;
 * CompleteQuest records the quest, removes its expeditions and reports it, with the rewards flag,
 * through onQuestCompleted.
 */
using BeastBreaker.Data;

using System;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine.AddressableAssets;

namespace BeastBreaker {
    public class QuestManager {
        public event Action<QuestData, bool> onQuestCompleted;

        public async Task SetupNewQuests() {
            var avatarData = GlobalGameData.I.avatarData;
            foreach (var quest in await Addressables.LoadAssetsAsync<QuestData>("QuestData", null).Task) {
                // Known quests are skipped, so repeated calls add no duplicate expeditions.
                bool isKnown = avatarData.completedQuests.Contains(quest) || avatarData.availableExpeditions.Any(e => e.quest == quest);
                if (!isKnown && (quest.requiredQuest == null || avatarData.completedQuests.Contains(quest.requiredQuest))) {
                    AddQuestExpedition(quest);
                }
            }
        }

        public ExpeditionData AddQuestExpedition(QuestData quest) {
            var expedition = new ExpeditionData() {
                biome = quest.biome,
                clueBiome = quest.clueBiome,
                quest = quest
            };
            GlobalGameData.I.avatarData.availableExpeditions.Add(expedition);
            return expedition;
        }

        public void CompleteQuest(QuestData quest, bool gotRewards) {
            GlobalGameData.I.avatarData.completedQuests.Add(quest);
            GlobalGameData.I.avatarData.availableExpeditions.RemoveAll(e => e.quest == quest);
            onQuestCompleted?.Invoke(quest, gotRewards);
        }
    }
}
