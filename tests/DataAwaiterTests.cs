/*
 * Checks DataAwaiter's data handling with no navigation: a chain passes each completed value along
 * and into a dictionary handed to Then, elements can be set, read and updated, and child awaiters
 * made with Continue write back into their parent.
 */
using System.Collections.Generic;
using SolmeTix.Extended.Core;
using Xunit;

public class DataAwaiterTests
{
    [Fact]
    public void ChainCollectsIntoTheCallersDictionary()
    {
        var page = new HomePage();
        var collected = new Dictionary<string, object>();
        var pages = new List<ExtendedPageVM>();
        // Trace: seed 1 gives a = 2, the second step adds b = 3, and the seed itself also reaches
        // collected.
        DataAwaiter.Init(page, new Dictionary<string, object> { ["seed"] = 1 }, (frame, a) => a.Complete(frame, "a", a.GetElement<int>("seed") + 1))
            .Then((frame, a) => { pages.Add(frame); a.Complete(frame, "b", 3); })
            .Then(collected)
            .Run();

        // Each Then step runs on the page the chain started on.
        Assert.Equal(new ExtendedPageVM[] { page }, pages);
        Assert.Equal(2, collected["a"]);
        Assert.Equal(3, collected["b"]);
        Assert.Equal(1, collected["seed"]);
    }

    [Fact]
    public void ElementsAreReadSetAndUpdated()
    {
        var awaiter = DataAwaiter.Init(new HomePage(), (frame, a) => { });
        awaiter.SetElement("count", 3);
        awaiter.UpdateElement<int>("count", count => count + 1);
        awaiter.SetElement("list", new List<int> { 1 });
        // The Action form changes the stored list in place; the Func form stores its result, so 3
        // becomes 4.
        awaiter.UpdateElement<List<int>>("list", list => list.Add(2));

        Assert.Equal(4, awaiter.GetElement("count"));
        Assert.Equal(new[] { 1, 2 }, awaiter.GetElement<List<int>>("list"));
        Assert.Null(awaiter.GetElement("missing"));
    }

    [Fact]
    public void ChildrenContinueTheirParent()
    {
        var page = new HomePage();
        var collected = new Dictionary<string, object>();
        var parent = DataAwaiter.Init(page, new Dictionary<string, object> { ["p"] = 1 }, (frame, a) => { });
        parent.Then(collected);

        // The child reads the parent's p = 1, and its result 2 reaches the dictionary handed to
        // the parent.
        DataAwaiter.Continue(page, parent, (frame, a) => a.Complete(frame, "c1", a.GetElement<int>("p") + 1)).ThenReturnToParent().Run();
        Assert.Equal(2, collected["c1"]);

        var child = DataAwaiter.Continue(page, parent, (frame, a) => { });
        child.SetElement("c2", 2);
        child.CompleteAndReturnToParent(page);
        Assert.Equal(2, collected["c2"]);
        Assert.Equal(1, collected["p"]);
    }
}
