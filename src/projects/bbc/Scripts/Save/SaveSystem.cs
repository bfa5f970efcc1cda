/*
 * LoadNewGame copies a save into GlobalGameData's avatar data and dialogue manager;
 * AutosaveHomeBase writes the live state to homebase.json as indented JSON.
 */
using UnityEngine;

using System.IO;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace BeastBreaker.Save {
    public class SaveSystem {
        public static readonly SaveSystem I = new SaveSystem();

        public async Task LoadNewGame(BBSave save) {
            // A copy through JSON: the new game never shares the asset's lists.
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(save.avatarData), GlobalGameData.I.avatarData);
            // The save's activeEvents are not read; Load rebuilds them from story progress.
            await GlobalGameData.I.dialogueManager.Load(save.storyProgress);
        }

        public Task AutosaveHomeBase(bool showIndicator) {
            var data = GlobalGameData.I;
            // The save points at the live objects; they are serialized before the method returns.
            var save = new BBSave() {
                avatarData = data.avatarData,
                storyProgress = data.dialogueManager.storyProgress,
                activeEvents = data.dialogueManager.activeEvents
            };
            Directory.CreateDirectory(Application.persistentDataPath);
            string path = Path.Combine(Application.persistentDataPath, "homebase.json");
            File.WriteAllText(path, JsonConvert.SerializeObject(save, Formatting.Indented));
            if (showIndicator) Debug.Log($"Saved the home base to {path}.");
            return Task.CompletedTask;
        }
    }
}
