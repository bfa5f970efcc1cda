/*
 * Saved state: avatar data, each story's phase index and the active dialogue events.
 */
using BeastBreaker.Data;
using BeastBreaker.Dialogue;

using System.Collections.Generic;

namespace BeastBreaker.Save {
    public class BBSave {
        public AvatarData avatarData;
        public Dictionary<string, int> storyProgress;
        public List<DialogueEvent> activeEvents;
    }
}
