// Stand-in for the Unity player running the scene StoryTestScene: it builds the scene's objects, sends
// Unity's messages, runs frames on this thread, reads typed commands and prints what the scene shows.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Galnefen;
using TMPro;
using BeastBreaker;
using BeastBreaker.Save;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;

public class StoryTestScene : SynchronizationContext {
    public readonly StoryTester tester;
    private readonly Dictionary<string, ToggleButton> buttons;
    private readonly Queue<Action> queued = new Queue<Action>();

    public static void Main() {
        var scene = new StoryTestScene();
        Console.WriteLine(scene.State());
        string line;
        while ((line = Console.ReadLine()) != null) {
            Console.WriteLine(scene.Command(line.Trim()));
        }
        // Only OnDisable is sent at exit, unlike Unity, which also sends OnApplicationQuit and
        // OnDestroy.
        scene.SendMessage("OnDisable");
    }

    public StoryTestScene() {
        SetSynchronizationContext(this);
        tester = new StoryTester() {
            newGameSaveAsset = Addressables.LoadAssetAsync<BBSaveAsset>("NewGame").Task.Result,
            storyPool = new PrefabPool(),
            scriptPool = new PrefabPool(),
            questPool = new PrefabPool(),
            characterPool = new PrefabPool(),
            convoPool = new PrefabPool(),
            renownText = new TMP_Text(),
            hearthButton = new ToggleButton(),
            kitchenButton = new ToggleButton(),
            forgeButton = new ToggleButton(),
            cellarButton = new ToggleButton(),
            mapButton = new ToggleButton(),
            startQuestButton = new ToggleButton(),
            autoAdvanceButton = new ToggleButton(),
            auditButton = new ToggleButton(),
            createSaveButton = new ToggleButton(),
            skipUpgradesToggle = new ToggleButton(),
            advanceKey = new InputAction()
        };
        BBToolbox.I.alertMenu = new AlertMenu();
        buttons = new Dictionary<string, ToggleButton>() {
            ["hearth"] = tester.hearthButton,
            ["kitchen"] = tester.kitchenButton,
            ["forge"] = tester.forgeButton,
            ["cellar"] = tester.cellarButton,
            ["map"] = tester.mapButton,
            ["quest"] = tester.startQuestButton,
            ["auto"] = tester.autoAdvanceButton,
            ["skip"] = tester.skipUpgradesToggle,
            ["audit"] = tester.auditButton,
            ["save"] = tester.createSaveButton
        };
        SendMessage("Awake");
        SendMessage("OnEnable");
        SendMessage("Start");
        RunFrames();
    }

    public override void Post(SendOrPostCallback callback, object state) {
        queued.Enqueue(() => callback(state));
    }

    public void SendMessage(string message) {
        // Only a non-public instance method of StoryTester is found, and a missing one throws,
        // unlike Unity, which calls these messages on every component that declares them, whatever
        // their access, and skips the rest.
        typeof(StoryTester).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tester, null);
    }

    // Each frame runs what was queued before it, then Update; frames stop when one leaves nothing queued.
    private void RunFrames() {
        // Unlike Unity, which runs Update every frame until quit, frames run here only after setup
        // and after each command.
        for (int frame = 0; frame < 10000; frame++) {
            for (int count = queued.Count; count > 0; count--) {
                queued.Dequeue()();
            }
            SendMessage("Update");
            if (queued.Count == 0) return;
        }
    }

    public string Command(string command) {
        var menu = BBToolbox.I.GetAlertMenu().Result;
        if (buttons.TryGetValue(command, out var button)) {
            button.Confirm();
        } else if (command == "key") {
            tester.advanceKey.Press();
        } else if (menu.options != null && int.TryParse(command, out int number)) {
            if (number >= 1 && number <= menu.options.Length) menu.Choose(number - 1);
        } else {
            return $"Commands: {string.Join(", ", buttons.Keys)}, key; a number answers a prompt.";
        }
        RunFrames();
        return State();
    }

    public string State() {
        var lines = new List<string>() { tester.renownText.text };
        var lists = new[] { ("Stories", tester.storyPool), ("Events", tester.scriptPool), ("Characters", tester.characterPool),
            ("Quests", tester.questPool), ("Conversations", tester.convoPool) };
        foreach (var (title, pool) in lists) {
            lines.Add($"{title}:");
            lines.AddRange(pool.spawned.Select(text => $"  {((TMP_Text)text).text}"));
        }
        var menu = BBToolbox.I.GetAlertMenu().Result;
        if (menu.options != null) {
            lines.Add($"{menu.title} {menu.message}: {string.Join(" ", menu.options.Select((option, i) => $"{i + 1}) {option}"))}");
        }
        return string.Join("\n", lines);
    }
}
