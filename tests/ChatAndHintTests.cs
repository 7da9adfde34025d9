// Chat between the roles and hints, through the example's scenes (in-process, the
// server role is a host) and, for the roles together, through the example's processes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class ChatAndHintTests
{
    static string Data() { return Path.Combine(Path.GetTempPath(), "chat-hint-" + Guid.NewGuid().ToString("N")); }

    static void Build(string role, int n)
    {
        Host.Reset();
        Scenes.Build(Settings.Parse(new[] { role, "--port", (17900 + n).ToString(), "--discovery-port", (47900 + n).ToString(), "--data", Data() }));
        Run(0.2f);
    }

    // Game time in frames; a short real pause per frame lets the loopback traffic arrive.
    static void Run(float seconds, float dt = 0.05f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += dt) { Host.Frame(dt); Thread.Sleep(2); }
    }

    static string Text(string path) { return Scenes.Find(path).GetComponent<Text>().text; }
    static bool Active(string path) { return Scenes.Find(path).activeInHierarchy; }

    static ExampleProcess Start(string role, int n, string data)
    {
        return new ExampleProcess(role, new Dictionary<string, string> {
            { "ESCAPE_PORT", (17900 + n).ToString() }, { "ESCAPE_DISCOVERY_PORT", (47900 + n).ToString() },
            { "ESCAPE_DATA", Path.Combine(data, role) } });
    }

    // Repeats a command until its output holds the text; returns that output.
    static string Until(ExampleProcess p, string command, string text, double seconds = 20)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        string output;
        while (!(output = p.Command(command, command.Split(' ')[1].Split('/')[0])).Contains(text))
        {
            if (DateTime.UtcNow > deadline) throw new TimeoutException("no " + text + " in:\n" + output);
            Thread.Sleep(300);
        }
        return output;
    }

    // The controller's FATHER message reaches every role, the phone's balloons and the main
    // screen; the phone's ask-advice popup sends a PLAYER question, its cancel button nothing.
    [Fact]
    public void ChatReachesEveryRoleAndThePhoneAsksAdvice()
    {
        string data = Data();
        using (var server = Start("server", 40, data))
        using (var controller = Start("controller", 40, data))
        using (var screen = Start("main_screen", 40, data))
        using (var phone = Start("client", 40, data))
        {
            foreach (var p in new[] { controller, screen, phone }) p.WaitFor("Registering Time Manager", 30); // connected
            controller.Send("type ChatController Open the red door");
            controller.Send("ChatController SendChatMessage true");
            string house = Until(screen, "show HouseScreen", "HintField (active) Text=\"Open the red door\"");
            Assert.Contains("DefaultScreen (inactive)", house);
            Assert.Contains("FatherBalloon(Clone) (active)\n        Message (active) Text=\"Open the red door\"",
                Until(phone, "show ChatScreen", "Open the red door"));

            phone.Send("ScannerManager AskAdvice");
            string popup = phone.Command("show Popup", "Popup");
            Assert.Contains("Title (active) Text=\"Vraag advies\"", popup);
            Assert.Contains("Text (active) Text=\"Annuleer\"", popup);
            Assert.Contains("Text (active) Text=\"Verzenden\"", popup);
            Assert.Contains("InputContainer (active)", popup);
            phone.Send("type Popup/InputContainer Never mind");
            phone.Send("click Popup/ButtonLeft");
            phone.Send("ScannerManager AskAdvice");
            phone.Send("type Popup/InputContainer How do we pass door 3?");
            phone.Send("click Popup/ButtonRight");
            foreach (var p in new[] { server, controller, screen, phone })
                Assert.Contains("UI: Text=\"Vader: Open the red door\\r\\nCornelis: How do we pass door 3?\\r\\n\"",
                    Until(p, "show ChatShower", "Cornelis: How do we pass door 3?"));
            Thread.Sleep(400);
            Assert.Contains("UI: Image sprite=null color=RGBA(1.000, 1.000, 1.000, 0.000)", phone.Command("show Popup", "Popup"));
        }
    }

    // The editor's hint, then a pre-built item's, shows on the role's HintShower; the pre-built
    // list holds each category with its hints and the pre-baked list one entry per non-empty line.
    [Fact]
    public void HintsFromTheEditorAndThePreBuiltListShowOnTheHintShower()
    {
        Build("controller", 1);
        Scenes.Execute("type HintEditorController Look up");
        Scenes.Execute("HintEditorController sendHint");
        Assert.Equal("Hint: Look up", Text("HintShower"));
        Assert.Equal("", Text("HintEditorController/InputField/Text"));

        var preBuilt = Scenes.Find("PreBuildHintController").GetComponent<PreBuildHintController>();
        var content = preBuilt.dropdownContent.transform;
        Assert.Equal(preBuilt.hints.Count, content.childCount);
        for (int c = 0; c < preBuilt.hints.Count; c++)
        {
            var category = content.GetChild(c);
            Assert.Equal(preBuilt.hints[c].categoryName, category.GetComponent<HintCategoryController>().categoryText.text);
            Assert.Equal(preBuilt.hints[c].hints, category.GetComponentsInChildren<HintItemController>().Select(i => i.labelText.text));
        }
        Assert.Equal("", Scenes.Execute("click PreBuildHintController/Dropdown/Content/1/1"));
        Assert.Equal("Hint: " + preBuilt.hints[1].hints[0], Text("HintShower"));

        var preBaked = Scenes.Find("PreBakedHintsScreen").GetComponent<PreBakedHintsScreen>();
        Assert.Equal(preBaked.preBakedHints.Split('\n').Where(l => l.Trim() != ""),
            preBaked.prebakedHintsContent.GetComponentsInChildren<PreBakedHint>().Select(h => h.hintText.text));
    }

    // On the host the server part stores a message and its own client receives it: kept once, shown once.
    // A history update then replaces the whole log.
    [Fact]
    public void TheHostKeepsAMessageOnceAndAHistoryUpdateReplacesTheLog()
    {
        Build("server", 2);
        int raised = 0;
        ChatManager.Get().OnChatMessage.AddListener(m => raised++);
        Scenes.Execute("type ChatController Hello");
        Scenes.Execute("ChatController SendChatMessage false");
        Run(0.3f);
        Assert.Single(ChatManager.Get().ChatHistory);
        Assert.Equal(1, raised);
        Assert.Equal("Vader: Hello\r\n", Text("ChatShower"));

        ChatManager.Get().ChatHistory = new[] { new ChatMessage(ChatMessage.SenderType.PLAYER, "Restored") };
        Run(0.3f);
        Assert.Equal("Cornelis: Restored\r\n", Text("ChatShower"));
        Assert.Equal(new[] { "Restored" }, ChatManager.Get().ChatHistory.Select(m => m.Message));
    }

    [Fact]
    public void ANewConnectionGetsTheHistory()
    {
        Build("server", 3);
        ChatManager.Get().SendChatMessage("First", ChatMessage.SenderType.FATHER, true);
        ChatManager.Get().SendChatMessage("Second", ChatMessage.SenderType.NOTIFICATION, false);
        Run(0.2f);
        List<ChatMessage> received = null;
        var client = new NetworkClient();
        client.RegisterHandler(ChatHistoryMessage.MESSAGE_ID, m => received = m.ReadMessage<ChatHistoryMessage>().chatHistory);
        client.Connect("127.0.0.1", 17903);
        for (int i = 0; i < 100 && received == null; i++) Run(0.05f);
        Assert.Equal(ChatManager.Get().ChatHistory, received);
        Assert.Equal(new[] { "First", "Second" }, received.Select(m => m.Message));
    }

    // The main screen shows an on-screen message with its hint objects for hintDisplayTime, then its
    // default objects again; a message not for the screen leaves it as it is.
    [Fact]
    public void HouseScreenReturnsToItsDefaultObjectsAfterHintDisplayTime()
    {
        Build("main_screen", 4);
        var house = HouseScreen.Get();
        ChatManager.Get().OnChatMessage.Invoke(new ChatMessage(ChatMessage.SenderType.PLAYER, "Not here", false));
        Assert.True(Active("DefaultScreen"));
        Assert.False(Active("HintScreen"));

        ChatManager.Get().OnChatMessage.Invoke(new ChatMessage(ChatMessage.SenderType.FATHER, "Look up", true));
        Assert.Equal("Look up", house.hintField.text);
        Assert.Equal(1f, Flash.Get().image.color.a);
        Run(house.hintDisplayTime - 0.1f);
        Assert.False(Active("DefaultScreen"));
        Assert.True(Active("HintScreen"));
        Run(0.2f);
        Assert.True(Active("DefaultScreen"));
        Assert.False(Active("HintScreen"));
    }

    // DebugChat plays its five messages into the phone's ChatScreen, in a debug build only.
    [Fact]
    public void DebugChatPlaysItsScriptInADebugBuild()
    {
        Build("client", 5);
        var content = ChatScreen.Get().content;
        try
        {
            Host.IsDebugBuild = false;
            Host.PressKeys(KeyCode.LeftControl, KeyCode.D);
            Run(1f);
            Assert.Equal(0, content.childCount);
        }
        finally { Host.IsDebugBuild = true; }
        Host.PressKeys(KeyCode.LeftControl, KeyCode.D);
        Run(12.5f, 0.1f);
        Assert.Equal(new[] { "FatherBalloon", "PlayerBalloon", "NotificationBalloon", "FatherBalloon", "PlayerBalloon" },
            content.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")));
    }
}
