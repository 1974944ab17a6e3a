/*
 * Tests page view models against bundles, extension requests and foreground events. A scenario
 * saved into a bundle has to come back through both RestoreState and PassArguments. View
 * extensions are requested by type and can be attached from inside the request event. Foreground
 * changes are raised in the order they are set. Each test builds its own HomePage instances.
 */
using System.Collections.Generic;
using SolmeTix.Extended.Core;
using SolmeTix.Platform;
using SolmeTix.SystemExtentions;
using Xunit;

public class PageTests
{
    [Fact]
    public void ScenarioTravelsThroughTheBundle()
    {
        var scenario = Scenario.InitWithValue(null, "k", "v");
        var bundle = new PageVMBundle();
        new HomePage { Scenario = scenario }.SaveState(bundle);

        var restored = new HomePage();
        restored.RestoreState(bundle);
        Assert.Equal("v", restored.Scenario.Get("k"));

        var passed = new HomePage();
        passed.PassArguments(bundle);
        Assert.Equal("v", passed.Scenario.Get("k"));
        // Both reads come from the same bundle, yet the test expects two distinct Scenario
        // instances.
        Assert.NotSame(restored.Scenario, passed.Scenario);
    }

    [Fact]
    public void ViewExtensionIsRequestedAndAttached()
    {
        var page = new HomePage();
        var requested = new List<IType>();
        // With no handler subscribed, the request returns null but still marks List<int> as
        // requested.
        Assert.False(page.IsExtentionRequested<List<int>>());
        Assert.Null(page.RequestViewExtension<List<int>>());
        Assert.True(page.IsExtentionRequested<List<int>>());

        var extension = new List<string>();
        // The handler attaches the extension during the event, so the request call can return that
        // same object right away. Single checks that the event fired exactly once, for
        // List<string>.
        page.ExtentionRequested += type =>
        {
            requested.Add(type);
            page.AttachViewExtension(extension);
        };
        Assert.Same(extension, page.RequestViewExtension<List<string>>());
        Assert.Equal(typeof(List<string>), Assert.Single(requested).Type);
        // String was never requested, so it must report false.
        Assert.False(page.IsExtentionRequested<string>());
    }

    [Fact]
    public void ForegroundStateIsRaised()
    {
        var page = new HomePage();
        var states = new List<bool>();
        page.PageForegroundStateChanged += states.Add;
        page.SetForegroundState(true);
        page.SetForegroundState(false);
        Assert.Equal(new[] { true, false }, states);
    }
}
