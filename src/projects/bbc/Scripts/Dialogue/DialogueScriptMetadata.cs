/*
 * A script asset keyed by its name: trigger, kind and actor, a dialogueData string, and conditions
 * and effects, empty by default.
 */
using UnityEngine;

namespace BeastBreaker.Dialogue {
    public class DialogueScriptMetadata : ScriptableObject {
        public string id => name;
        public DialogueScriptTrigger trigger;
        public DialogueEventType type;
        public string actor;
        public string dialogueData;
        public DialogueCondition[] conditions = new DialogueCondition[0];
        public DialogueEffect[] effects = new DialogueEffect[0];
    }
}
