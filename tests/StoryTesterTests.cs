/*
 * Drives StoryTestScene with typed commands and checks the text State prints, the home-base save
 * file and the shared GlobalGameData. Each test builds its own scene; the expected names, phases
 * and counts come from the assets in catalog.json, so editing that catalog changes these strings.
 */
using System;
using System.IO;
using BeastBreaker;
using BeastBreaker.Data;
using BeastBreaker.Dialogue;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// One class: the game's singletons are shared, so these run one at a time.
public class StoryTesterTests {
    /// <summary>
    /// xUnit makes a new instance per test, so each test first points the static save folder at a
    /// temporary directory.
    /// </summary>
    public StoryTesterTests() {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "BeastBreakerTests");
    }

    [Fact]
    public void StartShowsTheNewGame() {
        var scene = new StoryTestScene();
        string state = scene.State();
        // State starts with the renown text, then each pool's title and its spawned texts indented
        // by two spaces: Stories, Events, Characters, Quests, Conversations.
        Assert.Contains("Renown: 30\nStories:\n  Main Phase: 1\n  Ida Phase: 1\nEvents:\n  Intro\n  <color=yellow>IdaSignal</color>", state);
        Assert.Contains("Bo - V:True U:True Up:False\n   \n  Hearth Music Level: 1\n  Kitchen Music Level: 0", state);
        Assert.Contains("Quests:\n  Forest/ForestRescue\n", state);
        // The catalog hands every scene the same new-game asset, so an override set on it shows up
        // in the next scene and is cleared in finally even when the assert fails.
        var newGame = scene.tester.newGameSaveAsset.save.avatarData;
        newGame.companionVisibilityOverride[newGame.unlockedCompanions[0]] = false;
        try {
            Assert.Contains("Bo - V:False U:True", new StoryTestScene().State());
        } finally {
            newGame.companionVisibilityOverride.Clear();
        }
    }

    [Fact]
    public void RoomsPlayTheirScriptsAndPhasesMoveOnWhenAllEventsAreDone() {
        var scene = new StoryTestScene();
        // A command presses one button, runs frames until nothing is queued and returns the new
        // state.
        string state = scene.Command("hearth");
        Assert.Contains("EnterHomebase/Intro (Story)</color></b>\n  Bo: Welcome home, breaker.", state);
        Assert.Contains("Hearth Music Level: 2", state);
        state = scene.Command("kitchen");
        Assert.Contains("HomebaseClickKitchen/KitchenTalk", state);
        Assert.Contains("Main Phase: 2", state);
        Assert.Contains("Main Phase: 3", scene.Command("forge"));
        Assert.Contains("HomebaseClickPack/CellarNoise", scene.Command("cellar"));
        state = scene.Command("map");
        Assert.Contains("PlanExpeditionFromPack/MapLook", state);
        Assert.Contains("Nym - V:True U:False Up:False", state);
    }

    [Fact]
    public void ActorScriptWaitsForItsAccessPoint() {
        var scene = new StoryTestScene();
        foreach (string room in new[] { "hearth", "kitchen", "forge", "cellar", "map" }) scene.Command(room);
        // The kitchen press lists BoCamp only after the quest command; Trigger holds actor scripts
        // back until their access point is open.
        Assert.DoesNotContain("BoCamp (Actor)", scene.Command("kitchen"));
        scene.Command("quest");
        Assert.Contains("HomebaseClickKitchen/BoCamp (Actor)", scene.Command("kitchen"));
    }

    [Fact]
    public void ConditionsNeedRenownBiomeAndCompanion() {
        new StoryTestScene();
        var data = GlobalGameData.I;
        var caves = new BiomeData();
        var ida = new CompanionData();
        Func<DialogueCondition, bool> holds = c => data.dialogueManager.AreConditionsFulfilled(new[] { c });
        // The new game's renown is 30 and the check is greater-or-equal, so 30 holds and 31 fails.
        Assert.True(holds(new DialogueCondition() { renown = 30 }));
        Assert.False(holds(new DialogueCondition() { renown = 31 }));
        // No expedition is selected yet, so selectedExpedition?.biome is null and never equals
        // caves.
        Assert.False(holds(new DialogueCondition() { biome = caves }));
        data.selectedExpedition = new ExpeditionData() { biome = caves };
        Assert.True(holds(new DialogueCondition() { biome = caves }));
        // Companions compare by reference: a new CompanionData counts only once added to
        // selectedCompanions.
        Assert.False(holds(new DialogueCondition() { companion = ida }));
        data.avatarData.selectedCompanions.Add(ida);
        Assert.True(holds(new DialogueCondition() { companion = ida }));
    }

    [Fact]
    public void StartQuestCompletesTheQuestWithItsChainThenPrompts() {
        var scene = new StoryTestScene();
        string state = scene.Command("quest");
        Assert.Contains("<color=white>Forest/ForestRescue</color>\n  <color=white>Forest/ForestEscape</color>\n  Caves/CavesUpgrade\n  Peaks/PeaksFinalBoss", state);
        Assert.Contains("Which Quest? Select a Quest: 1) CavesUpgrade 2) PeaksFinalBoss", scene.Command("quest"));
        // Prompt answers count from 1, so with two options 3 is ignored and the prompt stays open;
        // 2 then calls Choose(1).
        Assert.Contains("Which Quest?", scene.Command("3"));
        state = scene.Command("2");
        Assert.Contains("<color=white>Peaks/PeaksFinalBoss</color>\n  Caves/CavesUpgrade", state);
        Assert.DoesNotContain("Which Quest?", state);
    }

    [Fact]
    public void AutoAdvanceSearchesCluesThenCompletesTheFirstQuest() {
        string state = new StoryTestScene().Command("auto");
        Assert.Contains("Main Phase: 4", state);
        Assert.Contains("ExpeditionSceneClueFound/IdaSignal", state);
        Assert.Contains("<color=white>Forest/ForestRescue</color>", state);
    }

    [Fact]
    public void ClueSearchInALockedBiomeStopsWithItsError() {
        var scene = new StoryTestScene();
        // The biome is removed after setup, and its error is caught from stderr, where
        // Debug.LogError writes.
        GlobalGameData.I.avatarData.unlockedBiomes.Remove("Caves");
        var errors = new StringWriter();
        Console.SetError(errors);
        Assert.Contains("Quests:\n  Forest/ForestRescue\n", scene.Command("auto"));
        Assert.Contains("biome 'Caves'' is locked!", errors.ToString());
    }

    [Fact]
    public void SkipUpgradesPassesOverUpgradeQuests() {
        var scene = new StoryTestScene();
        scene.Command("auto");
        scene.Command("skip");
        Assert.Contains("<color=white>Peaks/PeaksFinalBoss</color>\n  Caves/CavesUpgrade\n", scene.Command("auto"));
    }

    [Fact]
    public void AdvanceKeyAutoAdvancesUntilPressedAgain() {
        var scene = new StoryTestScene();
        // The key reaches the tester only while advanceKey is enabled, through its started event.
        string state = scene.Command("key");
        Assert.Contains("<color=white>Caves/CavesUpgrade</color>\n  <color=white>Peaks/PeaksFinalBoss</color>", state);
        scene.Command("key");
        GlobalGameData.I.avatarData.renownLevel = 50;
        Assert.Contains("Renown: 30", scene.Command("skip"));
    }

    [Fact]
    public void PlanExpeditionEventStopsStartQuestAndAutoAdvance() {
        var scene = new StoryTestScene();
        // The event goes straight into activeEvents with no story phase behind it.
        GlobalGameData.I.dialogueManager.activeEvents.Add(new DialogueEvent() { id = "PlanExpedition" });
        scene.Command("quest");
        Assert.Contains("Quests:\n  Forest/ForestRescue\n", scene.Command("auto"));
    }

    [Fact]
    public void AuditRunsEverythingAndListsUnseenScriptsInRed() {
        var scene = new StoryTestScene();
        string state = scene.Command("audit");
        Assert.Contains("<color=white>Story(PlanExpedition)</color>", state);
        Assert.Contains("<color=white>Peaks/PeaksFinalBoss</color>", state);
        // EndsWith holds only when Conversations, listed last, ends the text and no prompt line
        // follows.
        Assert.EndsWith("Conversations:\n  <color=red>LegendTale</color>", state);
        Assert.True(scene.tester.auditButton.interactable && scene.tester.hearthButton.interactable);
    }

    [Fact]
    public void CreateSaveWritesTheHomeBase() {
        var scene = new StoryTestScene();
        scene.Command("hearth");
        scene.Command("quest");
        scene.Command("save");
        // Asset references are written as their names by AssetNameConverter and room keys as enum
        // names, so the checks compare strings and numbers.
        var save = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "homebase.json")));
        Assert.Equal(2, (int)save["avatarData"]["roomMusicLevels"]["Hearth"]);
        Assert.Equal("ForestEscape", (string)save["avatarData"]["completedQuests"][1]);
        Assert.Equal("Peaks", (string)save["avatarData"]["availableExpeditions"][1]["biome"]);
        Assert.Equal(1, (int)save["storyProgress"]["Main"]);
        Assert.Equal("KitchenTalk", (string)save["activeEvents"][1]["id"]);
    }
}
