/*
 * Script kinds, and a phase event naming its script's id.
 */
namespace BeastBreaker.Dialogue {
    public enum DialogueEventType { Actor, Story }

    public class DialogueEvent {
        public string id;
        public DialogueEventType type;
    }
}
