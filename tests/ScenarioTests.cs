/*
 * Tests the Scenario chain: the Init overloads, reading and writing data, chaining with Then,
 * handing data from a child back to its parent, delayed completion with cancellation, and
 * serialization through bytes and PageVMBundle. Most tests use RunToEnd, which appends a final
 * step that captures the accumulated data. That lets each test assert on what reached the end of a
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using SolmeTix.Extended.Core;
using SolmeTix.Platform;
using Xunit;

public class ScenarioTests
{
    /// <summary>
    /// Run is called on the node returned by Then. The chain test calls this on its last node and
    /// still sees data from the first step.
    /// </summary>
    static IReadOnlyDictionary<string, object> RunToEnd(Scenario scenario)
    {
        IReadOnlyDictionary<string, object> seen = null;
        scenario.Then((frame, s) => seen = s.GetReadonlyResults()).Run();
        return seen;
    }

    [Fact]
    public void ChainHandsAccumulatedDataOnFromAnyNode()
    {
        var page = new HomePage();
        var steps = new List<string>();
        var last = Scenario.Init(page, (frame, s) => s.Complete(frame, "a", 1))
            .Then<HomePage>((frame, s) => { steps.Add("typed " + (frame == page)); s.Complete(frame); })
            .ThenAddValues(new Dictionary<string, object> { ["b"] = 2, ["c"] = 3 })
            .ThenAddValue("d", 4)
            .ThenRemoveValue("c");

        var seen = RunToEnd(last);

        // The typed step ran exactly once and received the page itself as its frame.
        Assert.Equal(new[] { "typed True" }, steps);
        // "c" was added and then removed, so only a, b and d remain. SortedSet makes the
        // comparison independent of key order.
        Assert.Equal(new[] { "a", "b", "d" }, new SortedSet<string>(seen.Keys));
        Assert.Equal(4, seen["d"]);
    }

    [Fact]
    public void EveryInitFormSeedsItsDataAndCompletes()
    {
        var page = new HomePage();
        var data = new Dictionary<string, object> { ["k"] = "v" };

        // Init with no data and no step still completes, with empty results.
        Assert.Empty(RunToEnd(Scenario.Init(page)));
        Assert.Equal("v", RunToEnd(Scenario.Init(page, data))["k"]);
        Assert.Equal("v", RunToEnd(Scenario.InitWithValue(page, "k", "v"))["k"]);
        Assert.Equal(1, RunToEnd(Scenario.Init(page, (frame, s) => s.Complete(frame, "n", 1)))["n"]);
        // The step reads the seeded "v" and completes with "v!" under the same key, overwriting
        // it.
        Assert.Equal("v!", RunToEnd(Scenario.Init(page, data, (frame, s) => s.Complete(frame, "k", s.Get<string>("k") + "!")))["k"]);
        Assert.Equal(true, RunToEnd(Scenario.Init<HomePage>(page, data, (home, s) => s.Complete(home, "typed", home == page)))["typed"]);
    }

    [Fact]
    public void DataIsReadSetAndUpdated()
    {
        var scenario = Scenario.Init(new HomePage());
        // A missing key gives null from the untyped Get and default(int), 0, from Get<int>.
        Assert.Null(scenario.Get("missing"));
        Assert.Equal(0, scenario.Get<int>("missing"));
        Assert.Empty(scenario.GetReadonlyResults());

        scenario.Set("list", new List<int> { 1 });
        scenario.Update<List<int>>("list", list => list.Add(2));
        scenario.Set("count", 3);
        // UpdateElement stores the function's return value, so 3 becomes 4. Update above mutates
        // the list in place instead.
        scenario.UpdateElement<int>("count", count => count + 1);
        scenario.SetAsJson("point", new KeyValuePair<string, int>("x", 5));

        Assert.Equal(new[] { 1, 2 }, scenario.Get<List<int>>("list"));
        Assert.Equal(4, scenario.Get("count"));
        // SetAsJson stores a string, and GetAsJson parses it back into the pair.
        Assert.IsType<string>(scenario.Get("point"));
        Assert.Equal(5, scenario.GetAsJson<KeyValuePair<string, int>>("point").Value);
        // "count" holds an int, not a string, so GetAsJson yields null.
        Assert.Null(scenario.GetAsJson<string>("count"));
        // Three keys remain: list, count and point.
        Assert.Equal(3, scenario.GetReadonlyResults().Count);
    }

    [Fact]
    public void ChildrenContinueTheirParentWithTheirData()
    {
        var page = new HomePage();
        IReadOnlyDictionary<string, object> parentSeen = null;
        // The parent's first step is empty. Its following Then step records the data when a child
        // hands back.
        var parent = Scenario.Init(page, new Dictionary<string, object> { ["p"] = 1 }, (frame, s) => { });
        parent.Then((frame, s) => parentSeen = s.GetReadonlyResults());

        // The child reads the parent's "p" = 1 and writes it as "c1", which must appear in the
        // parent's data after return.
        Scenario.InitChild(parent, page, (frame, s) => s.Complete(frame, "c1", s.Get<int>("p"))).ThenReturnToParent().Run();
        Assert.Equal(1, parentSeen["c1"]);

        // Resetting between cases keeps a stale dictionary from satisfying the next assertion.
        parentSeen = null;
        Scenario.InitChild<HomePage>(parent, page, (home, s) => s.Complete(home, "c2", 2)).ThenReturnToParent().Run();
        Assert.Equal(2, parentSeen["c2"]);

        parentSeen = null;
        Scenario.Init(parent, page, new Dictionary<string, object> { ["c3"] = 3 }).ThenReturnToParent().Run();
        Assert.Equal(3, parentSeen["c3"]);

        parentSeen = null;
        var child = Scenario.InitChild(parent, page);
        child.Set("c4", 4);
        // Completing without a chain still merges "c4" into the parent, and the parent keeps its
        // own "p".
        child.CompleteAndReturnToParent(page);
        Assert.Equal(4, parentSeen["c4"]);
        Assert.Equal(1, parentSeen["p"]);
    }

    [Fact]
    public void WithoutParentReturningRunsNothing()
    {
        var page = new HomePage();
        // With a null parent, the test passes only if neither return call throws.
        var orphan = Scenario.InitChild(null, page);
        orphan.ThenReturnToParent().Run();
        orphan.CompleteAndReturnToParent(page);
    }

    [Fact]
    public void DelayCompletesUnlessTheTokenIsCancelledFirst()
    {
        var page = new HomePage();
        var completed = new ManualResetEventSlim();
        var scenario = Scenario.Init(page);
        // A 20 ms delay against a 5000 ms wait leaves ample margin for the following step to run.
        scenario.ThenDelayAndComplete(20).Then((frame, s) => completed.Set()).Run();
        Assert.True(completed.Wait(5000));

        var cancelled = new ManualResetEventSlim();
        var cts = new CancellationTokenSource();
        scenario = Scenario.Init(page);
        // The token is set before Run. Cancelling right after Run lands inside the 200 ms delay,
        // so the following step must not run within 400 ms.
        scenario.Token = cts.Token;
        scenario.ThenDelayAndComplete(200).Then((frame, s) => cancelled.Set()).Run();
        cts.Cancel();
        Assert.False(cancelled.Wait(400));
    }

    /// <summary>
    /// The step writes to a static field rather than a captured local, so the lambda captures no
    /// state into the serialized chain.
    /// </summary>
    static IReadOnlyDictionary<string, object> seenAfterRoundTrip;

    [Fact]
    public void RoundTripKeepsDataAndChain()
    {
        var scenario = Scenario.Init(new HomePage(), (frame, s) => s.Complete(frame, "a", 1))
            .ThenAddValue("b", 2)
            .Then((frame, s) => seenAfterRoundTrip = s.GetReadonlyResults());

        var bundle = new PageVMBundle();
        // The chain goes through ToBytes and FromBytes and is stored in a bundle. Running the copy
        // must still execute both earlier steps.
        bundle.SetScenario(SerializationHelper.FromBytes(scenario.ToBytes()));
        bundle.GetScenario().Run();

        Assert.Equal(2, seenAfterRoundTrip["b"]);
        Assert.Equal(1, seenAfterRoundTrip["a"]);
        // Null bytes and an empty bundle both yield null rather than throwing.
        Assert.Null(SerializationHelper.FromBytes(null));
        Assert.Null(new PageVMBundle().GetScenario());
    }

    [Fact]
    public void ObjectsRoundTripThroughTheBundle()
    {
        var bundle = new PageVMBundle();
        bundle.SetBinarySerializedObject(new List<string> { "x" }, "list");
        Assert.Equal(new[] { "x" }, bundle.GetBinarySerializedObject<List<string>>("list"));
        Assert.Null(bundle.GetBinarySerializedObject<List<string>>("missing"));
        // The extension method is called on a null bundle and returns null.
        Assert.Null(((IPageVMBundle)null).GetBinarySerializedObject<List<string>>("list"));
    }

    [Fact]
    public void ClosureOnAPageFailsWithTheLibrarysMessage()
    {
        var page = new HomePage();
        // This lambda captures the page local, which is what makes serialization fail. Each entry
        // point has its own message prefix.
        var scenario = Scenario.Init(page, (frame, s) => page.Tag = "captured");

        var error = Assert.Throws<SerializationException>(() => scenario.ToBytes());
        Assert.StartsWith("Scenario can not be serialized.", error.Message);
        error = Assert.Throws<SerializationException>(() => new PageVMBundle().SetBinarySerializedObject(scenario, "key"));
        Assert.StartsWith("Object can not be serialized.", error.Message);
    }
}
