/*
 * A story asset keyed by name, whose phases DialogueManager activates one at a time.
 */
using UnityEngine;

namespace BeastBreaker.Dialogue {
    public class StoryData : ScriptableObject {
        public string id => name;
        public DialogueEvent[][] phases;
    }
}
