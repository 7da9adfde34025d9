// Popup, scanner UI and camera dock modes, on objects built as a scene builds them
// and through the example's client scene.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Builds objects as a scene load does (inactive, fields set, then activated) and runs frames.
static class TestScene
{
    /// <summary>
    /// Deactivates the object before returning, so components added afterwards do not run Awake or
    /// OnEnable until the caller sets their fields and calls SetActive(true).
    /// </summary>
    public static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The new object is active, but it stays inactive in the hierarchy while the parent is
    /// inactive. Passing false to SetParent keeps its local transform instead of preserving its
    /// world position.
    /// </summary>
    public static T Add<T>(string name, GameObject parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The output equals the normalized time, so the scale moves evenly from start to end.
    /// </summary>
    public static AnimationCurve Linear() { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }

    // A ScalePopper2 that pops from 0 to 1 and unpops from 1 to 0, each in 0.3 s.
    public static ScalePopper2 Popper(GameObject go)
    {
        var p = go.AddComponent<ScalePopper2>();
        // The chained assignment sets both fwEnd and rvStart to 1, the fully open scale.
        p.fwScaleCurve = Linear(); p.rvScaleCurve = Linear(); p.fwEnd = p.rvStart = 1f;
        p.fwDuration = p.rvDuration = .3f;
        return p;
    }

    public static void Run(float seconds)
    {
        // The frame count is seconds / 0.02, rounded rather than truncated, because a float
        // quotient such as 0.4 / 0.02 may come out just under 20. Examples: 0.4 s gives 20 frames,
        // 0.26 s gives 13 and 0.1 s gives 5.
        for (int i = (int)System.Math.Round(seconds / .02f); i > 0; i--) Host.Frame(.02f);
    }
}

public class UiAndAnimationTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so Host.Reset runs before every test.
    /// </summary>
    public UiAndAnimationTests() { Host.Reset(); }

    /// <summary>
    /// Sets every field while the root is inactive and activates it last, in the order a scene load
    /// uses.
    /// </summary>
    static Popup BuildPopup()
    {
        var root = TestScene.Inactive("Popup");
        var popup = root.AddComponent<Popup>();
        TestScene.Popper(root);
        popup.buttonLeft = TestScene.Add<Button>("ButtonLeft", root);
        popup.buttonLeftImage = popup.buttonLeft.gameObject.AddComponent<Image>();
        popup.buttonLeftText = TestScene.Add<Text>("Text", popup.buttonLeft.gameObject);
        popup.buttonRight = TestScene.Add<Button>("ButtonRight", root);
        popup.buttonRightImage = popup.buttonRight.gameObject.AddComponent<Image>();
        popup.buttonRightText = TestScene.Add<Text>("Text", popup.buttonRight.gameObject);
        popup.title = TestScene.Add<Text>("Title", root);
        popup.description = TestScene.Add<Text>("Description", root);
        popup.inputField = TestScene.Add<InputField>("InputField", root);
        popup.inputContainer = popup.inputField.gameObject;
        // The two sprites are distinct objects, so Assert.Same can tell which button style
        // assigned which sprite.
        popup.buttonRed = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        popup.buttonTeal = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        // A zero scale makes the popup start closed, so the first pop grows it from 0 to 1.
        root.transform.localScale = Vector3.zero;
        root.SetActive(true);
        return popup;
    }

    static ScannerManager BuildScanner()
    {
        var root = TestScene.Inactive("ScannerManager");
        var scanner = root.AddComponent<ScannerManager>();
        root.SetActive(true);
        return scanner;
    }

    [Fact]
    public void PopupBuilderShowsItsPartsAndAButtonRunsItsActionThenHides()
    {
        var popup = BuildPopup();
        var builder = popup.ShowPopup("Titel", "Tekst");
        Assert.Equal("Titel", popup.title.text);
        Assert.Equal("Tekst", popup.description.text);
        Assert.False(popup.buttonLeft.gameObject.activeSelf);
        Assert.True(popup.buttonRight.gameObject.activeSelf);
        Assert.Equal("Ok", popup.buttonRightText.text);
        Assert.False(popup.inputContainer.activeSelf);
        // 0.4 s is longer than the 0.3 s pop, so the scale has reached its end value.
        TestScene.Run(.4f);
        Assert.Equal(1f, popup.transform.localScale.x);

        // A leftover value lets the test check that ShowInputField clears the field.
        popup.inputField.text = "old";
        int yes = 0;
        // The builder returned by the earlier ShowPopup still changes the popup that is already
        // showing. The extra button goes to the left and the main button to the right.
        builder.SetDoubleButtoned()
            .SetMainButton("Ja", () => yes++, Popup.ButtonStyle.POSITIVE)
            .SetExtraButton("Nee", null, Popup.ButtonStyle.NEGATIVE)
            .ShowInputField();
        Assert.True(popup.buttonLeft.gameObject.activeSelf);
        Assert.Equal("Nee", popup.buttonLeftText.text);
        // NEGATIVE gives the red sprite and POSITIVE gives the teal one.
        Assert.Same(popup.buttonRed, popup.buttonLeftImage.sprite);
        Assert.Same(popup.buttonTeal, popup.buttonRightImage.sprite);
        Assert.True(popup.inputContainer.activeSelf);
        Assert.Equal("", popup.inputField.text);

        // Pressing the right button runs the main action once and starts the 0.3 s unpop.
        popup.ButtonPressRight();
        Assert.Equal(1, yes);
        TestScene.Run(.4f);
        Assert.Equal(0f, popup.transform.localScale.x);

        // The action shows a new popup from inside the button handler. The check after the press
        // shows that the follow-up popup ends up open rather than closed by the press's own hide.
        popup.ShowPopup("Zeker?", "").SetMainButton("Ja", () => popup.ShowPopup("Verstuurd", ""), Popup.ButtonStyle.POSITIVE);
        TestScene.Run(.4f);
        popup.ButtonPressRight();   // its action shows a follow-up popup
        TestScene.Run(.4f);
        Assert.Equal("Verstuurd", popup.title.text);
        Assert.Equal(1f, popup.transform.localScale.x);
    }

    [Fact]
    public void ScannerToggleWithinItsDelayDoesNothingAndShortcutsNeedTheModifier()
    {
        var scanner = BuildScanner();
        var chat = TestScene.Popper(new GameObject("Chat"));
        scanner.chatScreenObjects.Add(chat.gameObject);
        Host.Frame(.02f);

        scanner.ToggleChat();
        Assert.True(scanner.chatOpened);
        TestScene.Run(.5f);
        // The previous toggle was 0.5 s ago.
        scanner.ToggleChat();               // within its second: ignored
        Assert.True(scanner.chatOpened);
        Assert.Equal(1f, chat.transform.localScale.x);
        // The total is now 1.1 s since the accepted toggle, past the one-second delay, so the next
        // toggle closes the chat.
        TestScene.Run(.6f);
        scanner.ToggleChat();
        Assert.False(scanner.chatOpened);
        // 0.4 s covers the 0.3 s unpop.
        TestScene.Run(.4f);
        Assert.Equal(0f, chat.transform.localScale.x);

        Host.PressKeys(KeyCode.P);          // no modifier held
        Host.Frame(.02f);
        Assert.False(scanner.popupOpened);
        Host.PressKeys(KeyCode.LeftControl, KeyCode.P);
        Host.Frame(.02f);
        Assert.True(scanner.popupOpened);
    }

    // Through the example's client scene: `click` selects the button and calls OnButtonHit, as a touch does.
    [Fact]
    public void BulletHitOnAnActionButtonRunsItsActionAfterTheDelay()
    {
        // A fresh temporary data directory for each run keeps this test's stored data apart from
        // earlier runs.
        var data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ui-" + System.Guid.NewGuid().ToString("N"));
        Scenes.Build(Settings.Parse(new[] { "client", "--port", "17880", "--discovery-port", "47880", "--data", data }));
        // Five frames let the built scene start before objects are looked up.
        TestScene.Run(.1f);
        var bullets = BulletManager.Get();
        var bullet = bullets.bullet;
        var popup = Scenes.Find("Popup").GetComponent<Popup>();

        bullets.OnButtonHit();              // nothing selected
        // With no selection the bullet stays under the BulletManager.
        Assert.Same(bullets.transform, bullet.parent);

        // The pointer is placed before the click so the simulated touch has a position.
        Host.MousePosition = new Vector3(960, 540, 0);
        // The click moves the bullet onto the button and runs the action only after a delay.
        Assert.Equal("", Scenes.Execute("click AdviceButton"));
        Assert.Same(Scenes.Find("AdviceButton").transform, bullet.parent);
        Assert.Equal(Vector3.zero, bullet.position);
        // At 0.26 s the popup is still unset but at 0.36 s it is filled, so the delay falls
        // between 13 and 18 frames.
        TestScene.Run(.26f);
        Assert.Equal("", popup.title.text);
        TestScene.Run(.1f);
        Assert.Equal("Vraag advies", popup.title.text);
        Assert.True(popup.buttonLeft.gameObject.activeSelf);
        Assert.True(popup.inputContainer.activeSelf);
        // About 1.06 s after the hit, the bullet is back under the BulletManager.
        TestScene.Run(.7f);
        Assert.Same(bullets.transform, bullet.parent);

        // The ActionButton is a loose object outside the scene, which shows that OnButtonHit acts
        // on whatever the EventSystem has selected.
        var cancel = new GameObject("Cancel");
        cancel.AddComponent<ActionButton>().actionOnClick = ButtonAction.PopupButtonLeft;
        EventSystem.current.SetSelectedGameObject(cancel);
        bullets.OnButtonHit();
        TestScene.Run(.8f);
        Assert.Equal(0f, popup.GetComponent<Image>().color.a);

        Scenes.Execute("click ChatButton");
        // 0.36 s covers the action delay seen above.
        TestScene.Run(.36f);
        Assert.True(ScannerManager.Get().chatOpened);
    }

    [Fact]
    public void ClientCameraModeVibratesAndPopsASecondLaterAndAQuickUndockWins()
    {
        // The vibration entries checked below are read from StandInPhone.VibratorLog.
        new GameObject("EffectsManager").AddComponent<EffectsManager>();
        var root = TestScene.Inactive("ClientCameraMode");
        var mode = root.AddComponent<ClientCameraMode>();
        var view = TestScene.Popper(new GameObject("View"));
        view.transform.SetParent(root.transform);
        view.transform.localScale = Vector3.zero;
        root.SetActive(true);

        // Nothing happens at 0.9 s, but by 1.5 s the phone has vibrated once and the view is fully
        // popped. The dock therefore acts about a second later, and the 0.3 s pop finishes within
        // the rest of that time.
        mode.OnCameraDocking();
        TestScene.Run(.9f);
        Assert.Empty(StandInPhone.VibratorLog);
        TestScene.Run(.6f);
        Assert.Equal(new[] { "vibrate(100)" }, StandInPhone.VibratorLog);
        Assert.Equal(1f, view.transform.localScale.x);

        mode.OnCameraDocking();
        TestScene.Run(.5f);
        mode.OnCameraUndocking();
        // Only 0.7 s has passed since the undock, so its own delay has not run out yet.
        TestScene.Run(.7f);                    // the dock's second has passed: nothing
        Assert.Single(StandInPhone.VibratorLog);
        Assert.Equal(1f, view.transform.localScale.x);
        // At 1.5 s after the undock, the second vibration is logged and the view has shrunk to 0.
        TestScene.Run(.8f);
        Assert.Equal(2, StandInPhone.VibratorLog.Count);
        Assert.Equal(0f, view.transform.localScale.x);
    }

    [Fact]
    public void ServerCameraModeDocksUndocksAndUndocksOnRoomReset()
    {
        // The role, network and message managers exist before the mode, so the room reset message
        // can be sent in this test.
        new GameObject("RoleManager").AddComponent<RoleManager>().role = GameRole.CONTROLLER;
        new GameObject("CustomNetworkManager").AddComponent<CustomNetworkManager>();
        new GameObject("NetworkMessageManager").AddComponent<NetworkMessageManager>();
        var room = new GameObject("EscapeRoomManager").AddComponent<EscapeRoomManager>();
        var root = TestScene.Inactive("ServerCameraMode");
        var mode = root.AddComponent<ServerCameraMode>();
        var view = TestScene.Popper(new GameObject("View"));
        view.transform.SetParent(root.transform);
        root.SetActive(true);

        // Unlike the client mode, the server mode pops within 0.4 s with no one-second wait.
        mode.OnCameraDocking();
        TestScene.Run(.4f);
        Assert.True(mode.IsDocked());
        Assert.Equal(1f, view.transform.localScale.x);
        mode.OnCameraUndocking();
        Assert.False(mode.IsDocked());
        mode.OnCameraDocking();
        // The reset undocks at once, with no frame needed, and the view then closes within 0.4 s.
        room.SendResetEscapeRoomMessage();
        Assert.False(mode.IsDocked());
        TestScene.Run(.4f);
        Assert.Equal(0f, view.transform.localScale.x);
    }
}
