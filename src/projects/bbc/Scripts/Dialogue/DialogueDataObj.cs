/*
 * An asset wrapping one dialogue: an array of lines, each an actor name with its text.
 */
using UnityEngine;

namespace BeastBreaker.Dialogue {
    public class DialogueDataObj : ScriptableObject {
        public DialogueData data;
    }

    public class DialogueData {
        public DialogueLine[] lines;
    }

    public class DialogueLine {
        public string actor;
        public string text;
    }
}
