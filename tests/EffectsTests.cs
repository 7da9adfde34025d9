// Animations, spawning and pooling: components that work on their own object,
// built as a scene builds them and run frame by frame.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a reset host.
    /// </summary>
    public EffectsTests() { Host.Reset(); }

    [Fact]
    public void PoppersPopOnEnableAndUnpopAfterPopEndsAtTheReverseEnd()
    {
        var root = TestScene.Inactive("Panel");
        var scale = TestScene.Popper(root);
        // The scale popper's reverse end is .2, and that value is checked after Unpop.
        scale.rvEnd = .2f; scale.onEnable = true;
        var rotation = TestScene.Add<RotationPopper2>("Icon", root);
        rotation.fwCurve = rotation.rvCurve = TestScene.Linear();
        // The rotation pops forward to 90 degrees on z, and its reverse runs from 90 down to 30.
        rotation.fwEnd = rotation.rvStart = new Vector3(0, 0, 90);
        // The .2 s forward delay keeps the rotation at 0 during the first run of .16 s.
        rotation.rvEnd = new Vector3(0, 0, 30); rotation.fwDelay = .2f;
        rotation.fwDuration = rotation.rvDuration = .3f; rotation.onEnable = true;
        var alpha = TestScene.Add<Image>("Fade", root).gameObject.AddComponent<AlphaPopper2>();
        alpha.fwCurve = alpha.rvCurve = TestScene.Linear(); alpha.fwEnd = alpha.rvStart = 1f;
        // The alpha pops forward to 1 over .3 s and reverses from 1 down to .25.
        alpha.rvEnd = .25f; alpha.fwDuration = alpha.rvDuration = .3f; alpha.onEnable = true;
        var image = alpha.GetComponent<Image>();

        root.SetActive(true);
        // Activation starts the pops at once because of onEnable, so the scale reads 0 before any
        // frame has run.
        Assert.Equal(0f, root.transform.localScale.x);
        TestScene.Run(.16f);
        Assert.InRange(root.transform.localScale.x, .4f, .6f);
        Assert.Equal(0f, rotation.transform.localEulerAngles.z, 3);   // still in its delay
        // After .56 s in all, the rotation's .2 s delay plus .3 s and the alpha's .3 s have both
        // finished.
        TestScene.Run(.4f);
        Assert.Equal(1f, root.transform.localScale.x);
        Assert.Equal(90f, rotation.transform.localEulerAngles.z, 3);
        Assert.Equal(1f, image.color.a);

        // BroadcastMessage reaches every component on the root and its children, so all three
        // poppers reverse together.
        root.BroadcastMessage("Unpop");
        TestScene.Run(.4f);
        // The reverse durations are .3 s or less, so after .4 s each popper rests at its reverse
        // end.
        Assert.Equal(.2f, root.transform.localScale.x, 5);
        Assert.Equal(30f, rotation.transform.localEulerAngles.z, 3);
        Assert.Equal(.25f, image.color.a, 5);
    }

    [Fact]
    public void MoveScriptEasesToItsTargetAndFollowKeepsTracking()
    {
        var target = new GameObject("Target").transform;
        target.position = new Vector3(10, 0, 0); target.localScale = Vector3.one * 2;
        var root = TestScene.Inactive("Mover");
        var move = root.AddComponent<MoveScript>();
        move.duration = 1f;
        move.SetRecommendedOutBouncy();
        root.SetActive(true);
        int ended = 0;
        // The end listener is added before the move starts, so the count below covers exactly one
        // transition.
        move.onTransitionEnd.AddListener(() => ended++);

        move.SetAndMoveToTarget(target);
        // The mover starts at the origin, so at .42 s a curve value near 1.025 puts it just past x
        // = 10.
        TestScene.Run(.42f);
        Assert.InRange(root.transform.position.x, 10.2f, 10.3f);  // the bouncy curve's 1.025
        // After 1.02 s in all the one-second move is over, and both the target's position and its
        // scale of 2 have been reached.
        TestScene.Run(.6f);
        Assert.Equal(new Vector3(10, 0, 0), root.transform.position);
        Assert.Equal(Vector3.one * 2, root.transform.localScale);
        Assert.Equal(1, ended);

        move.follow = true;
        target.position = new Vector3(0, 9, 0);
        // With follow set, a single frame is enough for the mover to match the target's new
        // position.
        Host.Frame(.02f);
        Assert.Equal(new Vector3(0, 9, 0), root.transform.position);

        // The first method named by the ButtonsAttribute on bouncyRecommended is the inspector's
        // bouncy "In" preset, and SendMessage calls it by that name.
        var bouncy = (ButtonsAttribute)typeof(MoveScript).GetField("bouncyRecommended").GetCustomAttributes(typeof(ButtonsAttribute), false)[0];
        root.SendMessage(bouncy.methods[0]); // the inspector's bouncy "In" button
        Assert.True(move.position.curve.Evaluate(.42f) < .5f); // eases in, where the Out preset was past 1
    }

    [Fact]
    public void SwitchScriptPropagatesToItsChildren()
    {
        var root = TestScene.Inactive("Switch");
        var parent = root.AddComponent<SwitchScript>();
        var child = TestScene.Add<SwitchScript>("Child", root);
        foreach (var s in new[] { parent, child })
        {
            s.dummyState0 = new GameObject("State0"); s.dummyState1 = new GameObject("State1");
            s.duration = .5f; s.SetRecommendedSwitch();
        }
        // Only the parent's state 1 moves, to x = 5, and only the child's state 1 scales, to 3, so
        // each assertion shows which switch did the work.
        parent.dummyState1.transform.position = new Vector3(5, 0, 0);
        child.dummyState1.transform.localScale = Vector3.one * 3;
        parent.propagateToChildren = true;
        // The child is to be inactive in state 0, which is checked after the backward switch.
        child.activeState0 = false;
        root.SetActive(true);
        int forwardEnds = 0, backwardEnds = 0, forwardStarts = 0;
        parent.events.onTransitionForwardStart.AddListener(() => forwardStarts++);
        child.events.onTransitionForwardEnd.AddListener(() => forwardEnds++);
        child.events.onTransitionBackwardEnd.AddListener(() => backwardEnds++);

        // Only the parent is told to go forward, and propagateToChildren carries the transition on
        // to the child.
        parent.TransitionForward();
        TestScene.Run(.26f);
        Assert.InRange(parent.transform.position.x, 1f, 4f);   // under way
        TestScene.Run(.4f);
        Assert.Equal(new Vector3(5, 0, 0), parent.transform.position);
        Assert.Equal(Vector3.one * 3, child.transform.localScale);
        Assert.Equal(1, forwardEnds);
        // The forward-end count is read on the child and the start count on the parent, and each
        // fires once.
        Assert.Equal(1, forwardStarts);

        // Switch from state 1 runs the transition backward to state 0 at the origin.
        parent.Switch();
        TestScene.Run(.6f);
        Assert.Equal(Vector3.zero, parent.transform.position);
        Assert.Equal(1, backwardEnds);
        Assert.False(child.gameObject.activeSelf);   // inactive in state 0

        parent.TransitionForward();
        TestScene.Run(.26f);
        // Switching at .26 s of a .5 s transition reverses from the current point, so one frame
        // later x is still between 1 and 4 rather than near 5.
        parent.Switch();   // back from half-way, not from the far end
        Host.Frame(.02f);
        Assert.InRange(parent.transform.position.x, 1f, 4f);
    }

    [Fact]
    public void FollowersTrackTheirSourceEachFrame()
    {
        var root = TestScene.Inactive("Followers");
        var intro = root.AddComponent<ScaleIntro>();
        // Speed 10 lets the scale reach 2 well within the one-second run.
        intro.startScale = Vector3.zero; intro.targetScale = Vector3.one * 2; intro.speed = 10f;
        var look = TestScene.Add<LookAt>("Eye", root);
        look.toLookAt = new GameObject("Target").transform;
        look.toLookAt.position = new Vector3(3, 0, 0);
        var wheel = TestScene.Add<PositionalRotation>("Wheel", root);
        wheel.positionXstart = 1f; wheel.positionXspeed = 10f;
        // The expected 30 degrees match (4 − 1) × 10, from the wheel's x, its start and its speed.
        wheel.transform.localPosition = new Vector3(4, 0, 0);
        var bar = TestScene.Add<LoadingBar>("Bar", root);
        bar.foreground = TestScene.Add<Image>("Fill", root); bar.progress = .3f;
        root.SetActive(true);
        Assert.Equal(Vector3.zero, root.transform.localScale);

        TestScene.Run(1f);
        Assert.Equal(2f, root.transform.localScale.y, 3);
        Assert.Equal(1f, look.transform.forward.x, 3);
        Assert.Equal(30f, wheel.transform.localEulerAngles.z, 3);
        Assert.Equal(.3f, bar.foreground.fillAmount);

        var text = TestScene.Add<Text>("Label", root);
        var transition = new ColorTransition { property = ColorTransition.Property.Text_Color, gradient = new Gradient(), curve = TestScene.Linear() };
        transition.gradient.colorKeys = new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) };
        transition.Setup(text.gameObject);
        // The gradient runs black to white on a linear curve, so 0.5 gives a red of .5.
        transition.Apply(.5f);
        Assert.Equal(.5f, text.color.r, 3);
    }

    [Fact]
    public void FlashesFadeAndShakersSettle()
    {
        var screen = TestScene.Inactive("Flash");
        var image = screen.AddComponent<Image>();
        var flash = screen.AddComponent<Flash>();
        flash.image = image; flash.maxAlpha = 1f; flash.duration = .5f;
        // The curve rises from 0 to 1 at its middle and falls back to 0, so the flash peaks
        // halfway through its .5 s.
        flash.alphaCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, 1), new Keyframe(1, 0));
        screen.SetActive(true);
        Assert.Equal(0f, image.color.a);
        // Nothing flashes before FlashNow, and this run shows the alpha staying put meanwhile.
        TestScene.Run(.6f);
        flash.FlashNow();
        // .24 s of .5 s lies near the curve's peak at .5, so the alpha is close to 1.
        TestScene.Run(.24f);
        Assert.InRange(image.color.a, .95f, 1f);
        TestScene.Run(.3f);
        Assert.Equal(0f, image.color.a, 3);

        var prefab = TestScene.Inactive("Spark");
        var spark = prefab.AddComponent<FlashScript>();
        spark.image = prefab.AddComponent<Image>();
        spark.alphaEasing = AnimationCurve.Linear(0f, 1f, 1f, 0f); spark.sizeEasing = TestScene.Linear();
        spark.size = 1f;
        var clone = Pool.get(prefab).GetComponent<FlashScript>();
        clone.Initialize(Color.red, 2f);
        TestScene.Run(.2f);
        // An alpha of .5 on the linear 1-to-0 easing means the spark is halfway through its life
        // at .2 s.
        Assert.Equal(.5f, clone.image.color.a, 3);
        Assert.Equal(3f, clone.transform.localScale.z, 3);   // halfway from 2 to 4
        TestScene.Run(.22f);
        // After .42 s in all the clone is inactive again, which is how the pool holds it instead
        // of destroying it.
        Assert.False(clone.gameObject.activeSelf);   // put back

        var shaken = new GameObject("Shaken").AddComponent<Shaker>();
        var still = new GameObject("Still").AddComponent<Shaker>();
        // ShakeAll must leave a disabled shaker where it is.
        still.enabled = false;
        shaken.transform.localPosition = Vector3.right;
        Shaker.ShakeAll(Vector3.up, 2f);
        Host.Frame(.02f);
        Assert.True(shaken.transform.localPosition.y > .1f);
        Assert.Equal(Vector3.zero, still.transform.localPosition);
        TestScene.Run(.5f);
        // After .5 s the shake has settled and y is back to 0.
        Assert.Equal(0f, shaken.transform.localPosition.y, 5);
    }

    [Fact]
    public void DumpSpawnsUnderItselfALifetimeDestroysAndEmptyDestroysEveryChild()
    {
        var dump = TestScene.Inactive("Dump");
        dump.transform.position = new Vector3(10, 0, 0);
        dump.AddComponent<Dump>();
        dump.SetActive(true);
        var prefab = new GameObject("Rock");
        prefab.transform.position = new Vector3(1, 2, 0);

        var rock = Dump.spawn(prefab, .5f);
        Assert.Same(dump.transform, rock.transform.parent);
        // The prefab's position (1,2,0) is applied under the dump at (10,0,0), giving (11,2,0).
        Assert.Equal(new Vector3(11, 2, 0), rock.transform.position);
        TestScene.Run(.46f);
        // Unity's == treats a destroyed object as null, so these checks show whether the .5 s
        // lifetime has ended.
        Assert.True(rock != null);
        TestScene.Run(.1f);
        Assert.True(rock == null);

        Dump.spawn(prefab);
        var moved = new GameObject("Moved");
        Dump.me(moved, 10f);
        Assert.Same(dump.transform, moved.transform.parent);
        Dump.empty();
        // Destroy takes effect at the end of a frame, so one frame runs before the children are
        // counted.
        Host.Frame(.02f);
        Assert.Equal(0, dump.transform.childCount);
    }

    [Fact]
    public void AnObjectPutInThePoolComesBackFromGet()
    {
        var prefab = TestScene.Inactive("Bullet");
        var first = Pool.get(prefab);
        Assert.True(first.activeSelf);
        Assert.Same(prefab, first.GetComponent<PoolableObject>().prefab);
        var second = Pool.get(prefab);
        // The first clone is still in use, so get makes a new one rather than handing it back.
        Assert.NotSame(first, second);      // in use: a new clone
        Pool.put(first);
        Assert.False(first.activeSelf);
        // After put, the same clone comes back from get and is active again.
        Assert.Same(first, Pool.get(prefab));
        Assert.True(first.activeSelf);
    }

    [Fact]
    public void PartyConfettiReturnsToThePoolAndFlashUIFades()
    {
        var dump = TestScene.Inactive("Dump");
        // The confetti is spawned under the dump, which is why the test reads the dump's first
        // child.
        dump.AddComponent<Dump>();
        dump.SetActive(true);
        var confetti = TestScene.Inactive("Confetti");
        confetti.AddComponent<ConfettiScript>();
        var root = TestScene.Inactive("PartyManager");
        var party = root.AddComponent<PartyManager>();
        party.originalConfetti = confetti.AddComponent<ParticleSystem>();
        party.originalConfetti.duration = .5f; party.flashOffset = new Vector3(0, 1, 0);
        party.uiFlashContainer = TestScene.Add<Image>("UIFlash", root);
        var fade = party.uiFlashContainer.gameObject.AddComponent<AlphaPopper2>();
        fade.rvCurve = TestScene.Linear(); fade.rvStart = 1f;
        party.uiFlashContainer.gameObject.SetActive(false);
        root.SetActive(true);

        PartyManager.Confetti(new Vector3(2, 0, 0), 2f);
        var shown = dump.transform.GetChild(0).gameObject;
        Assert.True(shown.activeSelf);
        // The position is the requested (2,0,0) plus the flashOffset (0,1,0), and the scale is the
        // argument 2.
        Assert.Equal(new Vector3(2, 1, 0), shown.transform.position);
        Assert.Equal(Vector3.one * 2, shown.transform.localScale);
        TestScene.Run(.46f);
        Assert.True(shown.activeSelf);
        TestScene.Run(.1f);
        // The confetti goes inactive only after its particle system's .5 s duration, which means
        // it went back to the pool.
        Assert.False(shown.activeSelf);
        PartyManager.Confetti(Vector3.zero);
        Assert.True(shown.activeSelf);
        // The second call reuses the pooled confetti, so the dump still has a single child.
        Assert.Equal(1, dump.transform.childCount);

        PartyManager.FlashUI(Color.white, .4f);
        Assert.True(party.uiFlashContainer.gameObject.activeSelf);
        TestScene.Run(.22f);
        // The fade runs on the AlphaPopper2's linear reverse curve from 1, so the alpha is around
        // the middle at .22 s and reaches 0 after .52 s.
        Assert.InRange(party.uiFlashContainer.color.a, .4f, .6f);
        TestScene.Run(.3f);
        Assert.Equal(0f, party.uiFlashContainer.color.a, 3);
    }
}
