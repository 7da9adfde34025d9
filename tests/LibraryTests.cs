// The library: the game's collection, pooling, geometry, easing, caching and texture helpers.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the library's helpers directly, with no other process: dictionary extensions, the list
/// and object pools, a set of triangles, octree item geometry, animation curve easing presets, a
/// frame-timed cached value, UUIDs and texture resampling. Each fact builds its own inputs and
/// checks results against worked figures. Only the cached value test resets the host and steps
/// frames, because its expiry is measured in frame time.
/// </summary>
public class LibraryTests
{
    // own types, so that the static pools are not shared with other tests
    class Pooled { public bool fromFiller; }
    /// <summary>
    /// Filled is a separate type, so ObjectPool&lt;Filled&gt; is a separate static pool from
    /// ObjectPool&lt;Pooled&gt;, and the filler installed for it never feeds the Pooled checks.
    /// </summary>
    class Filled : Pooled {}

    /// <summary>
    /// Position and size are fixed at construction, so TouchesAxis and DetermineOctant depend only
    /// on these two values.
    /// </summary>
    class Item : OctreeItem
    {
        readonly Vector3 position; readonly float size;
        public Item(Vector3 position, float size) { this.position = position; this.size = size; }
        public Vector3 GetPosition() { return position; }
        public float GetSize() { return size; }
    }

    [Fact]
    public void DictionaryHelpersInsertOnceAndMergeStoredValueFirst()
    {
        var lists = new Dictionary<string, List<int>>();
        int made = 0;
        // The factory runs only for a missing key. The second call finds the list made by the
        // first and adds to it, so made stays 1 and the list holds 1 then 2.
        lists.GetOrSet("a", () => { made++; return new List<int>(); }).Add(1);
        lists.GetOrSet("a", () => { made++; return new List<int>(); }).Add(2);
        Assert.Equal(1, made);
        Assert.Equal(new[] { 1, 2 }, lists["a"]);
        // GetOrDefault only reads. The next assert shows the missing key was not inserted.
        Assert.Null(lists.GetOrDefault("b", null));
        Assert.False(lists.ContainsKey("b"));

        var d = new Dictionary<string, int>();
        // The merge gets the stored value first and the added one second, so the digits of the
        // result show the order: stored 3, added 4 gives 3 * 10 + 4 = 34.
        DictionaryExtension.OnCollision<int> merge = (stored, added) => stored * 10 + added;
        d.AddSafely("k", 3);
        d.AddSafely("k", 4);
        Assert.Equal(3, d["k"]);            // kept without a merge
        d.AddSafely("k", 4, merge);
        Assert.Equal(34, d["k"]);
        d.SetGuaranteed("k", 5);
        Assert.Equal(5, d["k"]);            // overwritten without a merge
        // Stored 5, added 6 gives 56.
        d.SetGuaranteed("k", 6, merge);
        Assert.Equal(56, d["k"]);
        // For a missing key the merge is not applied, and 1 is stored as given.
        d.SetGuaranteed("n", 1, merge);
        Assert.Equal(1, d.GetOrDefault("n", -1));
        Assert.Equal(-1, d.GetOrDefault("x", -1));
    }

    [Fact]
    public void ListPoolHandsBackClearedListsAndCopies()
    {
        Pooled p1 = new Pooled(), p2 = new Pooled();
        var list = ListPool<Pooled>.Get();
        list.Add(p1);
        var kept = list;
        // Put by ref empties the list, keeps it in the pool and nulls the caller's variable. kept
        // still refers to the same list, which shows it was cleared.
        ListPool<Pooled>.Put(ref list);
        Assert.Null(list);
        Assert.Empty(kept);
        ListPool<Pooled>.Put((List<Pooled>) null);     // ignored, never handed out

        // Get with a source hands back the pooled list, the same object as kept, filled with the
        // source's items in order.
        var copy = ListPool<Pooled>.Get(new List<Pooled> { p1, p2 });
        Assert.Same(kept, copy);
        Assert.Equal(new[] { p1, p2 }, copy);

        ListPool<Pooled>.ReplaceCopy(ref copy, new List<Pooled> { p2 });
        Assert.Equal(new[] { p2 }, copy);              // nothing of the old contents

        var outer = new List<List<Pooled>> { copy };
        // Putting an outer list returns each inner list to the pool and empties the outer list.
        // The next Get hands back that inner list.
        ListPool<Pooled>.Put(outer);
        Assert.Empty(outer);
        Assert.Empty(copy);
        Assert.Same(copy, ListPool<Pooled>.Get());
    }

    [Fact]
    public void ObjectPoolReusesItemsAndFillsThroughItsFiller()
    {
        var item = ObjectPool<Pooled>.Get();           // empty, no filler: a new one
        var kept = item;
        ObjectPool<Pooled>.Put(ref item);
        Assert.Null(item);
        ObjectPool<Pooled>.Put(null);
        Assert.Same(kept, ObjectPool<Pooled>.Get());

        var cleared = new List<Pooled>();
        var items = new List<Pooled> { kept, null };
        // Each non-null item goes through the callback and back into the pool, and the null is
        // skipped. The list is emptied and the next Get returns kept.
        ObjectPool<Pooled>.Put(items, cleared.Add);
        Assert.Empty(items);
        Assert.Equal(new[] { kept }, cleared);
        Assert.Same(kept, ObjectPool<Pooled>.Get());

        int asked = 0;
        // When the pool is empty, the filler is asked for n items and puts them in. asked sums the
        // requests. Two Gets that cost exactly FILL_RATE show a single fill, which also requires
        // FILL_RATE to be at least 2.
        ObjectPool<Filled>.SetPoolFiller(n => {
            asked += n;
            for (int i = 0; i < n; i++) ObjectPool<Filled>.Put(new Filled { fromFiller = true });
        });
        Assert.True(ObjectPool<Filled>.Get().fromFiller);
        Assert.True(ObjectPool<Filled>.Get().fromFiller);
        Assert.Equal(ObjectPool<Filled>.FILL_RATE, asked);   // filled once, when empty
    }

    [Fact]
    public void TrianglesMatchInAnyVertexOrderAndTriangulateByWinding()
    {
        var t = new Triangles<int>();
        // Rotations and reversed orders of 3, 1, 2 all name the same triangle, so the second add
        // is refused and Exists finds 1, 3, 2.
        Assert.True(t.AddUnique(3, 1, 2));
        Assert.False(t.AddUnique(2, 3, 1));
        Assert.True(t.Exists(1, 3, 2));
        Assert.False(t.Exists(1, 2, 4));

        var ccw = new List<int>();
        // The callback receives the vertices as 1, 2, 3, and its answer picks the winding. With
        // true they are appended in that order; with false the first two are swapped, giving 2, 1,
        // 3.
        t.Triangulate(ccw, (a, b, c) => { Assert.Equal(new[] { 1, 2, 3 }, new[] { a, b, c }); return true; });
        Assert.Equal(new[] { 1, 2, 3 }, ccw);
        var cw = new List<int>();
        t.Triangulate(cw, (a, b, c) => false);
        Assert.Equal(new[] { 2, 1, 3 }, cw);

        // Removal also ignores vertex order. The second Remove finds nothing left.
        Assert.True(t.Remove(2, 1, 3));
        Assert.False(t.Remove(1, 2, 3));
        t.Add(4, 5, 6);
        t.Clear();
        Assert.False(t.Exists(4, 5, 6));
    }

    [Fact]
    public void OctreeItemTouchesAnAxisWithinItsSizeAndFindsItsOctant()
    {
        Assert.False(new Item(Vector3.zero, 0f).TouchesAxis(Vector3.zero));       // no size, no touch
        // y is 0.5 from the plane y = 0, within the size of 1. The next item is 5 away on every
        // axis.
        Assert.True(new Item(new Vector3(5f, 0.5f, -5f), 1f).TouchesAxis(Vector3.zero));
        Assert.False(new Item(new Vector3(5f, 5f, 5f), 1f).TouchesAxis(Vector3.zero));

        var origin = new Vector3(10f, 20f, 30f);
        for (int octant = 0; octant < 8; octant++)
        {
            // Bit 4 selects x, bit 2 selects y and bit 1 selects z, and a set bit means the
            // positive side. For example, octant 5 (4 + 1) sits at (+1, -1, +1) from the origin.
            var offset = new Vector3((octant & 4) != 0 ? 1f : -1f, (octant & 2) != 0 ? 1f : -1f, (octant & 1) != 0 ? 1f : -1f);
            Assert.Equal(octant, new Item(origin + offset, 1f).DetermineOctant(origin));
        }
    }

    static AnimationCurve Preset(Action<AnimationCurve> preset)
    {
        // A key at 0.5 with value 9 would change every figure below if it survived, so the checks
        // also show that each preset replaces the existing keys.
        var curve = new AnimationCurve(new Keyframe(0.5f, 9f));   // a key the preset must drop
        preset(curve);
        return curve;
    }

    [Fact]
    public void EasePresetsGiveTheFiguresOfTheirComments()
    {
        Assert.Equal(0.1875, Preset(AnimationCurveExtension.setEaseIn).Evaluate(0.5f), 4);
        Assert.Equal(0.15625, Preset(AnimationCurveExtension.setEaseInOut).Evaluate(0.25f), 4);
        var bouncy = Preset(AnimationCurveExtension.setEaseInBouncy);
        // The bouncy ease-in dips below zero to about -0.037 at 1/3. Samples at 0.3 and 0.37 lie
        // above it, so 1/3 is at or near the bottom of the dip.
        float dip = bouncy.Evaluate(1f / 3f);
        Assert.Equal(-0.037, dip, 3);
        Assert.True(bouncy.Evaluate(0.3f) > dip && bouncy.Evaluate(0.37f) > dip);
    }

    [Fact]
    public void EaseOutPresetsMirrorTheirEaseInAndInOutOnesThemselves()
    {
        // Each row pairs an ease-in with its ease-out. In-out presets are paired with themselves,
        // so they must be point-symmetric: out(t) = 1 - in(1 - t). If in(0.75) were 0.6, out(0.25)
        // would be 0.4.
        var pairs = new Action<AnimationCurve>[,] {
            { AnimationCurveExtension.setEaseIn, AnimationCurveExtension.setEaseOut },
            { AnimationCurveExtension.setEaseInModerate, AnimationCurveExtension.setEaseOutModerate },
            { AnimationCurveExtension.setEaseInStrong, AnimationCurveExtension.setEaseOutStrong },
            { AnimationCurveExtension.setEaseInBouncy, AnimationCurveExtension.setEaseOutBouncy },
            { AnimationCurveExtension.setEaseInStrongBouncy, AnimationCurveExtension.setEaseOutStrongBouncy },
            { AnimationCurveExtension.setEaseInOut, AnimationCurveExtension.setEaseInOut },
            { AnimationCurveExtension.setEaseInOutModerate, AnimationCurveExtension.setEaseInOutModerate },
            { AnimationCurveExtension.setEaseInOutStrong, AnimationCurveExtension.setEaseInOutStrong },
            { AnimationCurveExtension.setEaseInOutBouncy, AnimationCurveExtension.setEaseInOutBouncy },
            { AnimationCurveExtension.setEaseInOutStrongBouncy, AnimationCurveExtension.setEaseInOutStrongBouncy },
        };
        for (int i = 0; i < pairs.GetLength(0); i++)
        {
            AnimationCurve easeIn = Preset(pairs[i, 0]), easeOut = Preset(pairs[i, 1]);
            Assert.Equal(0f, easeOut.Evaluate(0f));
            Assert.Equal(1f, easeOut.Evaluate(1f));
            // Steps of 0.05 accumulate float rounding. The loop stays below 1, and the ends 0 and
            // 1 are checked exactly just above.
            for (float t = 0.05f; t < 1f; t += 0.05f)
                Assert.Equal(1.0 - easeIn.Evaluate(1f - t), easeOut.Evaluate(t), 1e-4);
        }
    }

    [Fact]
    public void CachedVariableFetchesAgainOnlyWhenOlderThanItsMaxAge()
    {
        Host.Reset();
        int fetches = 0;
        // Max age is 1 second, and the fetcher returns the running fetch count, so each value read
        // shows how many fetches have happened.
        var cached = new CachedVariable<int>(1f, () => ++fetches);
        Host.Frame(1f);
        Assert.Equal(1, cached.Get());
        Host.Frame(0.5f);
        Assert.Equal(1, cached.Get());      // half a second old
        Host.Frame(1f);
        Assert.Equal(2, cached.Get());      // a second and a half old
    }

    [Fact]
    public void UuidsAreDistinctSixteenByteIds()
    {
        string a = UuidHelper.NewUuid(), b = UuidHelper.NewUuid();
        Assert.NotEqual(a, b);
        // Sixteen bytes encode to 24 Base64 characters, padding included.
        Assert.Equal(16, Convert.FromBase64String(a).Length);
    }

    [Fact]
    public void GetResizedColorsSamplesOneColorPerCellRowByRowFromTheBottom()
    {
        var texture = new Texture2D(8, 8);
        for (int x = 0; x < 8; x++)
            for (int y = 0; y < 8; y++)
                texture.SetPixel(x, y, new Color(x < 4 ? 0f : 1f, y < 4 ? 0f : 1f, 0f, 1f));
        // With a 2x2 result, each cell covers one quadrant. Cells run left to right along the
        // bottom row first (y < 4: black, red), then along the top row (green, yellow).
        Assert.Equal(new[] { new Color(0f, 0f, 0f, 1f), new Color(1f, 0f, 0f, 1f), new Color(0f, 1f, 0f, 1f), new Color(1f, 1f, 0f, 1f) },
            texture.GetResizedColors(2, 2));
        // One colour per cell even when 8 does not divide evenly by 6: 6 * 6 = 36.
        Assert.Equal(36, texture.GetResizedColors(6, 6).Count);
    }
}
