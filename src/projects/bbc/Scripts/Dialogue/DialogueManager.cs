/*
 * Decides which dialogue scripts may play. Each story is an array of phases, each an array of
 * events naming scripts; storyProgress holds each started story's phase index and activeEvents the
 * events of every current phase. Load must run first. Trigger hands the active events' scripts
 * that fit the trigger, their conditions and the open access points to onScriptEventsTriggered;
 * CompleteEvent removes an event, applies its effects and moves on each story whose current phase
 * has no active events left.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using UnityEngine.AddressableAssets;

namespace BeastBreaker.Dialogue {
    public class DialogueManager {
        /// <summary>
        /// With several handlers all of them run, but only the last one's task is awaited.
        /// </summary>
        public event Func<DialogueScriptMetadata[], Task> onScriptEventsTriggered;

        public List<DialogueEvent> activeEvents = new List<DialogueEvent>();
        /// <summary>
        /// An index equal to the phase count marks an ended story, for which ActivatePhase and the
        /// advance check do nothing.
        /// </summary>
        public Dictionary<string, int> storyProgress = new Dictionary<string, int>();

        private Dictionary<string, DialogueScriptMetadata> metadata = new Dictionary<string, DialogueScriptMetadata>();
        private Dictionary<string, StoryData> stories = new Dictionary<string, StoryData>();
        private HashSet<string> openAccessPoints = new HashSet<string>();

        public async Task Load(Dictionary<string, int> progress) {
            foreach (var script in await Addressables.LoadAssetsAsync<DialogueScriptMetadata>("DialogueScriptMetadata", null).Task) {
                metadata[script.id] = script;
            }
            foreach (var story in await Addressables.LoadAssetsAsync<StoryData>("StoryData", null).Task) {
                stories[story.id] = story;
            }
            foreach (var story in progress) {
                storyProgress[story.Key] = story.Value;
                // Example: progress Main=1 adds the events of Main's phases[1]; a story id with no
                // StoryData throws KeyNotFoundException.
                ActivatePhase(story.Key);
            }
        }

        public IEnumerable<DialogueScriptMetadata> GetAllMetadata() {
            return metadata.Values;
        }

        public DialogueScriptMetadata GetMetadata(string id) {
            return metadata.TryGetValue(id, out var script) ? script : null;
        }

        public StoryData GetStory(string id) {
            return stories[id];
        }

        public bool AreConditionsFulfilled(DialogueCondition[] conditions) {
            var data = GlobalGameData.I;
            // All conditions must hold, so an empty array passes; with no expedition selected, the
            // null-conditional yields null and any biome condition fails.
            return conditions.All(c => data.avatarData.renownLevel >= c.renown
                && (c.biome == null || data.selectedExpedition?.biome == c.biome)
                && (c.companion == null || data.avatarData.selectedCompanions.Contains(c.companion)));
        }

        public void DisableAllAccessPoints() {
            openAccessPoints.Clear();
        }

        public void EnableAccessPoint(string companionId) {
            openAccessPoints.Add(companionId);
        }

        public async Task Trigger(DialogueScriptTrigger trigger) {
            // Follows activeEvents order, so an id listed twice passes its script twice; ids
            // without metadata drop out.
            var scripts = activeEvents.Select(e => GetMetadata(e.id))
                .Where(s => s != null && s.trigger == trigger && AreConditionsFulfilled(s.conditions)
                    && (s.type != DialogueEventType.Actor || openAccessPoints.Contains(s.actor)))
                .ToArray();
            if (scripts.Length > 0 && onScriptEventsTriggered != null) {
                await onScriptEventsTriggered(scripts);
            }
        }

        public void CompleteEvent(string id) {
            // Removing first lets the phase check below count this event as done.
            activeEvents.RemoveAll(e => e.id == id);
            var avatarData = GlobalGameData.I.avatarData;
            foreach (var effect in GetMetadata(id)?.effects ?? new DialogueEffect[0]) {
                var companion = effect.companion;
                // Unlock and upgrade add a companion once; overrides and music levels are
                // overwritten, so the last effect wins.
                if (effect.unlock && !avatarData.unlockedCompanions.Contains(companion)) avatarData.unlockedCompanions.Add(companion);
                if (effect.upgrade && !avatarData.upgradedCompanions.Contains(companion)) avatarData.upgradedCompanions.Add(companion);
                if (effect.visible.HasValue) avatarData.companionVisibilityOverride[companion] = effect.visible.Value;
                if (effect.usable.HasValue) avatarData.companionUsabilityOverride[companion] = effect.usable.Value;
                if (effect.music.HasValue) avatarData.roomMusicLevels[effect.room] = effect.music.Value;
                if (effect.biome != null && !avatarData.IsBiomeUnlocked(effect.biome.name)) avatarData.unlockedBiomes.Add(effect.biome.name);
            }
            // ToList copies the keys, as the loop writes to storyProgress.
            foreach (var story in storyProgress.Keys.ToList()) {
                var phases = stories[story].phases;
                int phase = storyProgress[story];
                // Example: phase 0 holds A and B; completing A leaves B active, so the index stays
                // 0; completing B makes it 1 and adds phase 1's events. Each story moves at most
                // one phase per call.
                if (phase < phases.Length && !phases[phase].Any(e => activeEvents.Any(active => active.id == e.id))) {
                    storyProgress[story] = phase + 1;
                    ActivatePhase(story);
                }
            }
        }

        private void ActivatePhase(string story) {
            var phases = stories[story].phases;
            if (storyProgress[story] < phases.Length) {
                activeEvents.AddRange(phases[storyProgress[story]]);
            }
        }
    }
}
