/*
 * Shared game state behind I; its fields stay null until NewGame, which replaces the avatar data
 * and both managers and clears the expedition, so events on the new managers start with no
 * handlers.
 */
using BeastBreaker.Data;
using BeastBreaker.Dialogue;

namespace BeastBreaker {
    public class GlobalGameData {
        public static readonly GlobalGameData I = new GlobalGameData();

        public AvatarData avatarData;
        public DialogueManager dialogueManager;
        public QuestManager questManager;
        public ExpeditionData selectedExpedition;

        public void NewGame() {
            avatarData = new AvatarData();
            dialogueManager = new DialogueManager();
            questManager = new QuestManager();
            selectedExpedition = null;
        }
    }
}
