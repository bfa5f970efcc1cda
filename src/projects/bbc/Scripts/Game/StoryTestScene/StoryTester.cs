/*
 * A test harness that drives the game's dialogue and quest systems without their scenes. It starts
 * a new game from a save asset and fires the dialogue triggers that each home-base room and
 * expedition step would fire. It lists active events, story phases, companions, quests and the
 * lines of every conversation shown. Room buttons and StartQuest fire triggers by hand, while
 * AutoAdvance and AutoAudit loop through rooms and expeditions until no conversation appears.
 * Conversations reach the display through the dialogue manager's script event, which fills
 * recentConvos and marks each script as seen; ShowState then rebuilds every list from the pools.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using Galnefen;
using BeastBreaker;
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using BeastBreaker.Save;

using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using UnityEngine.InputSystem;
using UnityAsync;
using UnityEngine.AddressableAssets;

public class StoryTester : MonoBehaviour {
    /// <summary>
    /// Save loaded by Start as the starting state of every test run.
    /// </summary>
    public BBSaveAsset newGameSaveAsset;

    public QuestData firstQuest;

    /// <summary>
    /// Each pool holds TMP_Text rows; ShowState despawns all of them and spawns one row per entry,
    /// so the lists never accumulate across refreshes.
    /// </summary>
    public PrefabPool storyPool;
    public PrefabPool scriptPool;
    public PrefabPool questPool;
    public PrefabPool characterPool;
    public PrefabPool convoPool;

    public TMP_Text renownText;

    public ToggleButton hearthButton;
    public ToggleButton kitchenButton;
    public ToggleButton forgeButton;
    public ToggleButton cellarButton;
    public ToggleButton mapButton;
    public ToggleButton startQuestButton;
    public ToggleButton autoAdvanceButton;
    public ToggleButton auditButton;
    public ToggleButton createSaveButton;
    public ToggleButton skipUpgradesToggle;

    public int maxRecentConvos = 20;
    /// <summary>
    /// Filled by OnScriptsTriggered with a header per script plus its dialogue lines, and cleared
    /// at the start of each room method, so RunAutoAdvance reads its count after a room call to
    /// tell whether that room showed a conversation. After AutoAudit it holds the never-seen script
    /// ids instead.
    /// </summary>
    private List<string> recentConvos = new List<string>();

    /// <summary>
    /// Filled by OnQuestCompleted; the value is whether rewards were granted, which GetQuests shows
    /// as white (true) or yellow (false).
    /// </summary>
    private Dictionary<QuestData, bool> completedQuests = new Dictionary<QuestData, bool>();
    /// <summary>
    /// Every known script id, false until OnScriptsTriggered runs it; AutoAudit lists the ids still
    /// false at the end.
    /// </summary>
    private Dictionary<string, bool> conversationDict = new Dictionary<string, bool>();

    /// <summary>
    /// Each press flips doAutoAdvance; while it is set, Update starts AutoAdvance whenever the
    /// button is interactable, and AutoAdvance keeps the button non-interactable during a run, so
    /// runs never overlap.
    /// </summary>
    public InputAction advanceKey;
    private bool doAutoAdvance;

    /// <summary>
    /// Subscribed once here, while enabling and disabling follow the component's own enabled state.
    /// </summary>
    private void Awake() {
        advanceKey.started += OnKeyPressed;
    }

    private void OnEnable() {
        advanceKey.Enable();
    }

    private void OnDisable() {
        advanceKey.Disable();
    }

    /// <summary>
    /// Runs once: wires the buttons, resets game data, loads the new-game save and then forces
    /// renown to 30 on the loaded avatar data. It subscribes to dialogue and quest events and seeds
    /// conversationDict with all script ids before quests are set up, so the first ShowState
    /// reflects the prepared state.
    /// </summary>
    private async void Start() {
        hearthButton.onConfirm += EnterHearth;
        kitchenButton.onConfirm += EnterKitchen;
        forgeButton.onConfirm += EnterForge;
        cellarButton.onConfirm += EnterCellar;
        mapButton.onConfirm += ViewMap;
        startQuestButton.onConfirm += StartQuest;
        autoAdvanceButton.onConfirm += AutoAdvance;
        auditButton.onConfirm += AutoAudit;
        createSaveButton.onConfirm += CreateSave;

        GlobalGameData.I.NewGame();

        await SaveSystem.I.LoadNewGame(newGameSaveAsset.save);
        GlobalGameData.I.avatarData.renownLevel = 30;

        GlobalGameData.I.dialogueManager.onScriptEventsTriggered += OnScriptsTriggered;
        GlobalGameData.I.questManager.onQuestCompleted += OnQuestCompleted;
        foreach (var script in GlobalGameData.I.dialogueManager.GetAllMetadata()) {
            conversationDict[script.id] = false;
        }
        Debug.Log($"Watching {conversationDict.Count} conversations.");

        // Keeps Update and the awaited frame loops running while the window lacks focus, which the
        // long audit loops depend on.
        Application.runInBackground = true;

        await GlobalGameData.I.questManager.SetupNewQuests();

        ShowState();
    }

    /// <summary>
    /// Polls every frame; the interactable check is what prevents a second AutoAdvance from
    /// starting while one is awaiting.
    /// </summary>
    private void Update() {
        if (doAutoAdvance && autoAdvanceButton.interactable) AutoAdvance();
    }

    /// <summary>
    /// Rebuilds all five lists and the renown label from current game state; the room and
    /// expedition methods call it after their triggers finish.
    /// </summary>
    private void ShowState() {
        storyPool.DespawnAll();
        scriptPool.DespawnAll();
        questPool.DespawnAll();
        characterPool.DespawnAll();
        convoPool.DespawnAll();

        foreach (var e in GetEvents()) {
            scriptPool.Spawn<TMP_Text>().text = e;
        }
        foreach (var e in GetStories()) {
            storyPool.Spawn<TMP_Text>().text = e;
        }
        foreach (var c in GetCharacters()) {
            characterPool.Spawn<TMP_Text>().text = c;
        }
        foreach (var q in GetQuests()) {
            questPool.Spawn<TMP_Text>().text = q;
        }
        foreach (string convo in recentConvos) {
            convoPool.Spawn<TMP_Text>().text = convo;
        }

        renownText.text = $"Renown: {GlobalGameData.I.avatarData.renownLevel}";
    }

    /// <summary>
    /// Colour code per active event: red for an Actor event with no metadata, white type(id) for
    /// any other event with no metadata, plain when its conditions are met, yellow when they are
    /// not.
    /// </summary>
    private List<string> GetEvents() {
        List<string> events = new List<string>();
        var dialogueManager = GlobalGameData.I.dialogueManager;
        foreach (var dialogueEvent in dialogueManager.activeEvents) {
            var metadata = dialogueManager.GetMetadata(dialogueEvent.id);
            // Treated as met when metadata is null, but that case is handled by the first branch,
            // so the value only matters when metadata exists.
            bool conditionsMet = metadata == null || dialogueManager.AreConditionsFulfilled(metadata.conditions);

            if (metadata == null) {
                if (dialogueEvent.type == DialogueEventType.Actor) {
                    events.Add($"<color=red>{dialogueEvent.id}</color>");
                } else {
                    events.Add($"<color=white>{dialogueEvent.type}({dialogueEvent.id})</color>");
                }
            } else if (conditionsMet) {
                events.Add($"{dialogueEvent.id}");
            } else {
                events.Add($"<color=yellow>{dialogueEvent.id}</color>");
            }
        }
        return events;
    }

    /// <summary>
    /// Union removes duplicates, so a companion that is unlocked and also overridden appears once,
    /// with its visibility (V), usability (U) and upgraded (Up) flags; a blank row separates it
    /// from the four room music levels.
    /// </summary>
    private List<string> GetCharacters() {
        List<string> characterChanges = new List<string>();
        var data = GlobalGameData.I;
        var overriddenCompanions = data.avatarData.companionVisibilityOverride.Keys;
        var overriddenUsageCompanions = data.avatarData.companionUsabilityOverride.Keys;
        foreach (var companion in data.avatarData.unlockedCompanions.Union(overriddenCompanions).Union(overriddenUsageCompanions)) {
            characterChanges.Add($"{companion.id} - V:{data.avatarData.GetCompanionVisibility(companion)} U:{data.avatarData.GetCompanionUsability(companion)} Up:{data.avatarData.upgradedCompanions.Contains(companion)}");
        }
        characterChanges.Add(" ");
        characterChanges.Add($"Hearth Music Level: {data.avatarData.roomMusicLevels[HomeBaseRoom.Hearth]}");
        characterChanges.Add($"Kitchen Music Level: {data.avatarData.roomMusicLevels[HomeBaseRoom.Kitchen]}");
        characterChanges.Add($"Forge Music Level: {data.avatarData.roomMusicLevels[HomeBaseRoom.Forge]}");
        characterChanges.Add($"Cellar Music Level: {data.avatarData.roomMusicLevels[HomeBaseRoom.Cellar]}");
        return characterChanges;
    }

    /// <summary>
    /// Progress is a zero-based phase index shown plus one; a story is white once progress reaches
    /// phases.Length, for example 3 phases and progress 3 shows "Phase: 4" in white as past its
    /// last phase.
    /// </summary>
    private List<string> GetStories() {
        List<string> stories = new List<string>();
        foreach (var storyProgress in GlobalGameData.I.dialogueManager.storyProgress) {
            var story = GlobalGameData.I.dialogueManager.GetStory(storyProgress.Key);
            int progress = storyProgress.Value;
            if (progress >= story.phases.Length) {
                stories.Add($"<color=white>{story.id} Phase: {progress+1}</color>");
            } else {
                stories.Add($"{story.id} Phase: {progress+1}");
            }
        }
        return stories;
    }

    /// <summary>
    /// Completed quests come first, coloured by whether rewards were granted, followed by the
    /// still-available expeditions in plain text.
    /// </summary>
    private List<string> GetQuests() {
        List<string> quests = new List<string>();
        foreach (var quest in completedQuests) {
            var questData = quest.Key;
            bool gotRewards = quest.Value;

            if (gotRewards) {
                quests.Add($"<color=white>{questData.biome.name}/{questData.name}</color>");
            } else {
                quests.Add($"<color=yellow>{questData.biome.name}/{questData.name}</color>");
            }
        }

        var expeditions = GlobalGameData.I.avatarData.availableExpeditions;
        foreach (var expedition in expeditions) {
            quests.Add($"{expedition.biome.name}/{expedition.quest.name}");
        }

        return quests;
    }

    private void OnKeyPressed(InputAction.CallbackContext context) {
        doAutoAdvance = !doAutoAdvance;
    }

    /// <summary>
    /// Disables the button for the whole run; Update relies on this to avoid re-entering.
    /// </summary>
    private async void AutoAdvance() {
        autoAdvanceButton.interactable = false;
        await RunAutoAdvance();
        autoAdvanceButton.interactable = true;
    }

    /// <summary>
    /// With no expedition passed, sweeps the rooms, then picks and runs the next available
    /// expedition; with one passed (a clue or random expedition) it runs that one and skips the
    /// waits between rooms. Returns false when there is nothing to run: no expeditions, a pending
    /// PlanExpedition event, every expedition skippable, or a locked clue biome.
    /// </summary>
    private async Task<bool> RunAutoAdvance(ExpeditionData expedition = null, ExpeditionData clueExpedition = null) {
        bool waitBetweenRooms = expedition == null;
        bool didShowConvo;
        // Repeats the full room sweep as long as any room produced a conversation, so chains of
        // follow-up dialogue play out before an expedition starts.
        do {
            didShowConvo = false;
            EnterHearth();
            if (recentConvos.Count > 0) didShowConvo = true;
            EnterKitchen();
            if (recentConvos.Count > 0) didShowConvo = true;
            if (waitBetweenRooms) await Await.NextUpdate();
            EnterForge();
            if (recentConvos.Count > 0) didShowConvo = true;
            if (waitBetweenRooms) await Await.NextUpdate();
            EnterCellar();
            if (recentConvos.Count > 0) didShowConvo = true;
            if (waitBetweenRooms) await Await.NextUpdate();
            ViewMap();
            if (recentConvos.Count > 0) didShowConvo = true;
            // One frame wait per pass even when waitBetweenRooms is false.
            await Await.NextUpdate();
        } while (didShowConvo);
        
        recentConvos.Clear();
        
        if (expedition == null) {
            if (GlobalGameData.I.avatarData.availableExpeditions.Count == 0) return false;
            if (GlobalGameData.I.dialogueManager.activeEvents.Any(e => e.id == "PlanExpedition")) return false;
            // Walks past skippable expeditions; with Upgrade skipping on and [Upgrade A, Quest B],
            // i goes 0 to 1 and B is chosen; if all are skippable, i reaches Count and the check
            // below returns false.
            int i = 0;
            expedition = GlobalGameData.I.avatarData.availableExpeditions[i];
            while (RoundInSkippableQuest(expedition) && i < GlobalGameData.I.avatarData.availableExpeditions.Count) {
                i++;
                if (i < GlobalGameData.I.avatarData.availableExpeditions.Count) {
                    expedition = GlobalGameData.I.avatarData.availableExpeditions[i];
                }
            }
            if (i >= GlobalGameData.I.avatarData.availableExpeditions.Count) {
                return false;
            }
            // Runs quest-less expeditions in the clue biome, passing the real expedition so each
            // run increments its cluesFound, until enough clues exist. A locked clue biome
            // autosaves first, then logs and gives up.
            while (!expedition.HasFoundEnoughClues()) {
                if (!GlobalGameData.I.avatarData.IsBiomeUnlocked(expedition.clueBiome.name)) {
                    await SaveSystem.I.AutosaveHomeBase(false);
                    Debug.LogError($"Need to search for clues, but biome '{expedition.clueBiome.name}'' is locked!");
                    return false;
                }
                await RunAutoAdvance(new ExpeditionData() {
                    biome = expedition.clueBiome
                }, expedition);
            }
        }

        await StartExpedition(expedition, clueExpedition);
        await Await.NextUpdate();

        return true;
    }

    /// <summary>
    /// An Upgrade quest is skippable when the toggle is on. A FinalBoss quest is skippable whenever
    /// some expedition precedes the first FinalBoss or skipped Upgrade: [X, FinalBoss] counts 1 so
    /// X runs first, while [FinalBoss, X] counts 0 and the boss runs.
    /// </summary>
    private bool RoundInSkippableQuest(ExpeditionData expedition) {
        if (expedition.quest.name.Contains("FinalBoss") && CountRoundsToSkip() != 0) {
            return true;
        }
        if (skipUpgradesToggle.isOn && expedition.quest.name.Contains("Upgrade")) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts expeditions before the first FinalBoss, or before the first Upgrade when the toggle
    /// is on; it stops at whichever comes first.
    /// </summary>
    private int CountRoundsToSkip() {
        int count = 0;
        foreach (var expedition in GlobalGameData.I.avatarData.availableExpeditions) {
            if (expedition.quest.name.Contains("FinalBoss")) {
                break;
            } else if (skipUpgradesToggle.isOn && expedition.quest.name.Contains("Upgrade")) {
                break;
            }
            count++;
        }
        return count;
    }

    /// <summary>
    /// Locks the main buttons and runs quest expeditions until RunAutoAdvance returns false. It
    /// then runs a quest-less expedition in every biome, repeating while any of them shows a
    /// conversation or until a PlanExpedition event appears. At the end it replaces the
    /// conversation list with every script never triggered, in red.
    /// </summary>
    private async void AutoAudit() {
        hearthButton.interactable = false;
        kitchenButton.interactable = false;
        forgeButton.interactable = false;
        cellarButton.interactable = false;
        mapButton.interactable = false;
        startQuestButton.interactable = false;
        autoAdvanceButton.interactable = false;
        auditButton.interactable = false;

        bool wasSuccesful = true;

        Debug.Log("<color=yellow>Running quest audit.</color>");
        while (wasSuccesful) {
            wasSuccesful = await RunAutoAdvance();
        }
        Debug.Log("<color=yellow>Quests done. Running random expeditions.</color>");

        // Loads every BiomeData asset under the "BiomeData" Addressables label; each becomes a
        // bare expedition with only its biome set.
        var allBiomes = await Addressables.LoadAssetsAsync<BiomeData>("BiomeData", null).Task;

        bool didShowConvo = false;
        do {
            if (GlobalGameData.I.dialogueManager.activeEvents.Any(e => e.id == "PlanExpedition")) {
                break;
            }
            didShowConvo = false;
            foreach (var biome in allBiomes) {
                var expedition = new ExpeditionData() {
                    biome = biome
                };
                await RunAutoAdvance(expedition);
                if (recentConvos.Count > 0) {
                    didShowConvo = true;
                }
            }
        } while (didShowConvo);

        recentConvos.Clear();
        foreach (var convo in conversationDict) {
            if (!convo.Value) {
                recentConvos.Add($"<color=red>{convo.Key}</color>");
            }
        }

        ShowState();

        hearthButton.interactable = true;
        kitchenButton.interactable = true;
        forgeButton.interactable = true;
        cellarButton.interactable = true;
        mapButton.interactable = true;
        startQuestButton.interactable = true;
        autoAdvanceButton.interactable = true;
        auditButton.interactable = true;
    }

    /// <summary>
    /// Saves the current home-base state through the save system.
    /// </summary>
    public async void CreateSave() {
        await SaveSystem.I.AutosaveHomeBase(false);
    }

    /// <summary>
    /// Each room method clears the conversation list, fires that room's trigger and redraws;
    /// EnterForge fires its three forge and planning triggers in a fixed order.
    /// </summary>
    public async void EnterHearth() {
        recentConvos.Clear();
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.EnterHomebase);
        ShowState();
    }

    public async void EnterKitchen() {
        recentConvos.Clear();
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseClickKitchen);
        ShowState();
    }

    public async void EnterForge() {
        recentConvos.Clear();
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseClickUpgradeForge);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseAfterForgePurchaseCompleted);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseClickPlanMission);
        ShowState();
    }

    public async void EnterCellar() {
        recentConvos.Clear();
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseClickPack);
        ShowState();
    }

    public async void ViewMap() {
        recentConvos.Clear();
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.PlanExpeditionFromPack);
        ShowState();
    }

    /// <summary>
    /// Uses the same guards as RunAutoAdvance; the prompt only appears when more than one
    /// expedition exists, and the chosen index selects from availableExpeditions.
    /// </summary>
    public async void StartQuest() {
        if (GlobalGameData.I.avatarData.availableExpeditions.Count == 0) {
            return;
        }
        if (GlobalGameData.I.dialogueManager.activeEvents.Any(e => e.id == "PlanExpedition")) {
            return;
        }
        List<string> quests = new List<string>();
        foreach (var expedition in GlobalGameData.I.avatarData.availableExpeditions) {
            quests.Add(expedition.quest.name);
        }
        int choice = 0;
        if (quests.Count > 1) {
            choice = await (await BBToolbox.I.GetAlertMenu()).PromptOptions("Which Quest?", "Select a Quest", quests.ToArray());
        }
        recentConvos.Clear();
        await StartExpedition(GlobalGameData.I.avatarData.availableExpeditions[choice]);
    }

    /// <summary>
    /// Replays a full expedition as trigger calls: opening the map, selecting the expedition before
    /// PlanExpedition fires, resolving the expedition scene, and then returning home. Access points
    /// and new quests are refreshed before the return triggers so home-base dialogue sees the
    /// results. selectedExpedition is cleared before EnterHomebase.
    /// </summary>
    public async Task StartExpedition(ExpeditionData expedition, ExpeditionData clueExpedition = null) {
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseClickPack);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.PlanExpeditionFromPack);

        GlobalGameData.I.selectedExpedition = expedition;

        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.PlanExpedition);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneViewAtStart);

        await ResolveSelectedExpedition(clueExpedition);

        await RefreshAccessPoints();
        await GlobalGameData.I.questManager.SetupNewQuests();

        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseExpeditionReturn);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.HomebaseExpeditionReturn);

        GlobalGameData.I.selectedExpedition = null;
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.EnterHomebase);

        ShowState();
    }

    /// <summary>
    /// Fires the expedition-scene triggers in scene order, with 5 clue-result and 4 XP-result
    /// triggers. It completes the selected quest with rewards and then recursively resolves any
    /// chained quest as the new selected expedition, so a whole chain finishes within one
    /// StartExpedition.
    /// </summary>
    private async Task ResolveSelectedExpedition(ExpeditionData clueExpedition) {
        await RefreshAccessPoints();

        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.PlanClick);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneViewFromPlan);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneBeforeStart);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneStartClick);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionScenePrepareToLeave);
        // Only clue-search runs pass clueExpedition; the increment is what ends the clue loop in
        // RunAutoAdvance.
        if (clueExpedition != null) {
            clueExpedition.cluesFound++;
            await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneClueFound);
        }
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneResultsReturn);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneResultsReturnPrompt);

        for (int i = 0; i < 5; i++) {
            await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneResultsClueFound);
        }

        for (int i = 0; i < 4; i++) {
            await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneResultsXPFound);
        }

        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneResultsQuest);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneResultsChest);

        // Bare expeditions built from only a biome have no quest set by this class, so no quest is
        // completed for them.
        var quest = GlobalGameData.I.selectedExpedition.quest;
        if (quest != null) {
            GlobalGameData.I.questManager.CompleteQuest(quest, true);
        }
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneResultsXPReceived);
        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneConfirmLeave);

        await GlobalGameData.I.dialogueManager.Trigger(DialogueScriptTrigger.ExpeditionSceneConfirmResults);

        if (quest != null && quest.chainedQuest != null) {
            GlobalGameData.I.selectedExpedition = GlobalGameData.I.questManager.AddQuestExpedition(quest.chainedQuest);
            await ResolveSelectedExpedition(null);
        }
    }

    /// <summary>
    /// Rebuilds companion state from scratch: clears the selection and all access points, then
    /// loads every CompanionData asset under its Addressables label. Visible companions get their
    /// access point enabled and usable ones are selected.
    /// </summary>
    private async Task RefreshAccessPoints() {
        GlobalGameData.I.avatarData.selectedCompanions.Clear();
        GlobalGameData.I.dialogueManager.DisableAllAccessPoints();
        var allCompanions = await Addressables.LoadAssetsAsync<CompanionData>("CompanionData", null).Task;
        foreach (var companion in allCompanions) {
            if (GlobalGameData.I.avatarData.GetCompanionVisibility(companion)) {
                GlobalGameData.I.dialogueManager.EnableAccessPoint(companion.id);
            }
            if (GlobalGameData.I.avatarData.GetCompanionUsability(companion)) {
                GlobalGameData.I.avatarData.selectedCompanions.Add(companion);
            }
        }
    }

    /// <summary>
    /// For each triggered script, adds a header line and every non-empty dialogue line, then
    /// completes the event in the dialogue manager and marks the id as seen for the audit.
    /// </summary>
    private async Task OnScriptsTriggered(DialogueScriptMetadata[] scripts) {
        foreach (var script in scripts) {
            recentConvos.Add($"<b><color=white>{script.trigger}/{script.id} ({script.type})</color></b>");
            var dialogueData = await AssetManager.I.Load<DialogueDataObj>(script.dialogueData, AssetGroup.DialogueData, "dialogue data scriptable object");
            foreach (var line in dialogueData.data.lines) {
                if (!string.IsNullOrEmpty(line.text)) {
                    recentConvos.Add($"{line.actor}: {line.text}");
                }
            }
            GlobalGameData.I.dialogueManager.CompleteEvent(script.id);
            conversationDict[script.id] = true;
        }
    }

    /// <summary>
    /// A quest completed again overwrites its entry with the latest rewards flag.
    /// </summary>
    private void OnQuestCompleted(QuestData quest, bool gotRewards) {
        completedQuests[quest] = gotRewards;
    }
}
