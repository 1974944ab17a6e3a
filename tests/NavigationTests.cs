/*
 * Drives Scenario and DataAwaiter through NavigationStack and checks the resulting back stack, the
 * bundles the pages received and the values carried along. Show pushes a page and returns it,
 * while Top and Types read the stack for assertions. Each test builds its own stacks, so no state
 * passes between tests. The step traces rely on AndComplete steps moving on at once while plain
 * show and go-back steps wait on the page they reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Extended.Core;
using SolmeTix.Platform;
using Xunit;

public class NavigationTests
{
    static T Show<T>(NavigationStack navigation) where T : ExtendedPageVM, new()
    {
        // AddToBackStack keeps the pages below, so repeated calls build the stack root first.
        navigation.ShowView<T>(NavParams.AddToBackStack, null, null, null);
        return (T)navigation.Pages.Last();
    }

    /// <summary>
    /// The cast throws for a top page that is not a RecordingPage.
    /// </summary>
    static RecordingPage Top(NavigationStack navigation) => (RecordingPage)navigation.Pages.Last();

    static Type[] Types(NavigationStack navigation) => navigation.Pages.Select(page => page.GetType()).ToArray();

    [Fact]
    public void ShownPageReadsItsParameterAndCompletesBackToTheRoot()
    {
        var navigation = new NavigationStack();
        var root = Show<HomePage>(navigation);
        // The chain waits on AskPage; completing it there runs the added value and the return to
        // the root.
        Scenario.Init(root).ThenShowWithParameter<AskPage>("question", "name?").ThenAddValue("step", 2).ThenGoBackAndComplete().Run();

        var ask = Assert.IsType<AskPage>(Top(navigation));
        Assert.Equal("name?", ask.Bundle.Get<string>("question"));
        // A page shown by a step gets a cancellable token from the controller the stack binds to
        // it.
        Assert.True(ask.Scenario.Token.CanBeCanceled);
        ask.Scenario.Complete(ask, "answer", "Ann");

        // Going back popped AskPage, and root's scenario holds the answer and the value added
        // before it.
        Assert.Same(root, Assert.Single(navigation.Pages));
        Assert.Equal("Ann", root.Scenario.Get("answer"));
        Assert.Equal(2, root.Scenario.Get("step"));
    }

    [Fact]
    public void ShowFormsHandThePageTheScenarioAndParameters()
    {
        var navigation = new NavigationStack();
        var root = Show<HomePage>(navigation);
        var scenario = Scenario.InitWithValue(root, "seed", 1);

        // One-parameter Show adds to the stack; ShowWithParameters with None replaces the top, so
        // the count stays 2.
        scenario.Show<AskPage, int>(navigation, "number", 7);
        Assert.Equal(7, Top(navigation).Bundle.Get<int>("number"));
        scenario.ShowWithParameters<AskPage>(navigation, new Dictionary<string, object> { ["a"] = "x" }, NavParams.None);
        Assert.Equal("x", Top(navigation).Bundle.Get<string>("a"));
        Assert.Equal(2, navigation.Pages.Count);

        // The child scenario brings both the parent's seed and its own value to the shown page.
        Scenario.InitChildWithShow<AskPage>(scenario, root, new Dictionary<string, object> { ["child"] = 2 }).Run();
        Assert.Equal(1, Top(navigation).Scenario.Get("seed"));
        Assert.Equal(2, Top(navigation).Scenario.Get("child"));
    }

    [Fact]
    public void OnlyAndCompleteFormsContinueOnTheShownPage()
    {
        var navigation = new NavigationStack();
        var root = Show<HomePage>(navigation);
        // The last ThenShow<HomePage> never runs, because the ThenShow<AskPage> before it waits:
        // root, Ask, Home, Ask.
        Scenario.InitWithShowAndComplete<AskPage>(root).ThenShowAndComplete<HomePage>().ThenShow<AskPage>().ThenShow<HomePage>().Run();
        Assert.Equal(new[] { typeof(HomePage), typeof(AskPage), typeof(HomePage), typeof(AskPage) }, Types(navigation));

        Scenario.InitChildWithShowAndComplete<AskPage>(null, root).ThenShow<HomePage>().Run();
        Scenario.InitWithShow<AskPage>(root).ThenShow<HomePage>().Run();
        // Trace: 4, plus Ask and Home from the child chain, plus Ask from InitWithShow, whose next
        // step waits, gives 7.
        Assert.Equal(7, navigation.Pages.Count);
        Assert.IsType<AskPage>(Top(navigation));
    }

    [Fact]
    public void GoBackFormsReturnWithOrWithoutCompleting()
    {
        var navigation = new NavigationStack();
        var root = Show<HomePage>(navigation);
        var ask = Show<AskPage>(navigation);
        Show<HomePage>(navigation);
        var top = Show<HomePage>(navigation);

        // From Home, Ask, Home, Home the step pops to AskPage and waits there with k carried;
        // completing it shows one HomePage.
        Scenario.InitWithValue(top, "k", 1).ThenGoBackTo<AskPage>().ThenShow<HomePage>().Run();
        Assert.Same(ask, Top(navigation));
        Assert.Equal(1, ask.Scenario.Get("k"));
        ask.Scenario.Complete(ask);
        Assert.Equal(new[] { typeof(HomePage), typeof(AskPage), typeof(HomePage) }, Types(navigation));

        // Trace: back to Ask, then to root, show Ask, back to root, where the last ThenShow waits
        // unreached.
        Scenario.Init(Top(navigation)).ThenGoBackAndComplete().ThenGoBackToRootAndComplete().ThenShowAndComplete<AskPage>().ThenGoBack().ThenShow<AskPage>().Run();
        Assert.Same(root, Assert.Single(navigation.Pages));

        // GoBackTo searches below the top page, so from Home, Ask, Home it skips Ask and lands on
        // the root.
        Scenario.Init(root).ThenShowAndComplete<AskPage>().ThenShowAndComplete<HomePage>().ThenGoBackToAndComplete<HomePage>()
            .ThenShowAndComplete<AskPage>().ThenGoBackToRoot().ThenShow<AskPage>().Run();
        Assert.Same(root, Assert.Single(navigation.Pages));
    }

    [Fact]
    public void GoBackToRootAndShowShowsAboveTheRoot()
    {
        var navigation = new NavigationStack();
        var root = Show<HomePage>(navigation);
        Show<AskPage>(navigation);
        var top = Show<AskPage>(navigation);

        // The root stays and the new HomePage goes above it, carrying k.
        Scenario.InitWithValue(top, "k", 1).ThenGoBackToRootAndShow<HomePage>(navigation).Run();
        Assert.Same(root, navigation.Pages[0]);
        Assert.Equal(new[] { typeof(HomePage), typeof(HomePage) }, Types(navigation));
        Assert.Equal(1, Top(navigation).Scenario.Get("k"));

        // With false the shown page replaces the root, since the stack's None pops it.
        Scenario.Init(Top(navigation)).GoBackToRootAndShow<AskPage>(navigation, false);
        Assert.IsType<AskPage>(Assert.Single(navigation.Pages));
    }

    [Fact]
    public void GlobalStepsUseThePagesGlobalManager()
    {
        var global = new NavigationStack();
        var local = new NavigationStack(global);
        var root = Show<HomePage>(local);
        // The global stack gets its own root so that going back on it has a page to return to.
        Show<HomePage>(global);

        Scenario.Init(root).ThenShow<AskPage>(NavigationManagerType.Global).Run();
        Assert.Equal(new[] { typeof(HomePage), typeof(AskPage) }, Types(global));
        Scenario.Init(root).ThenShow<AskPage>().Run();
        Assert.Equal(new[] { typeof(HomePage), typeof(AskPage) }, Types(local));

        // Going back on the global stack leaves the local stack's two pages as they were.
        Scenario.Init(root).ThenGoBack(NavigationManagerType.Global).Run();
        Assert.Single(global.Pages);
        Assert.Equal(2, local.Pages.Count);
    }

    [Fact]
    public void DialogStepsShowDialogsThroughTheGlobalManager()
    {
        var global = new NavigationStack();
        // This stack exists only to give the root its global manager.
        var root = Show<HomePage>(new NavigationStack(global));

        Scenario.Init(root).ThenShowDialog<AskPage>().Run();
        Scenario.Init(root).ThenShowDialogWithParameter<AskPage>("q", 1).Run();
        Scenario.Init(root).ThenShowDialogWithParameters<AskPage>(new Dictionary<string, object> { ["q"] = 2 }).Run();

        // The first dialog got no q, so Get<int> reads 0.
        Assert.Equal(new[] { 0, 1, 2 }, global.Pages.Select(page => ((RecordingPage)page).Bundle.Get<int>("q")));
        Assert.All(global.Pages, page => Assert.True(global.IsDialog(page)));
        Assert.All(global.Pages, page => Assert.NotNull(page.Scenario));
    }

    [Fact]
    public void DataAwaiterTravelsToThePageItShowsAndBack()
    {
        var navigation = new NavigationStack();
        var root = Show<HomePage>(navigation);
        // The awaiter travels in AskPage's bundle and comes back in the root's bundle after
        // GoBack.
        DataAwaiter.Init(root, (frame, a) => a.Complete(frame, "step", 1))
            .ThenShow<AskPage>(NavigationManagerType.Default)
            .Then((frame, a) => a.GoBack(frame.NavigationManager))
            .Run();

        var ask = Assert.IsType<AskPage>(Top(navigation));
        // Completing the awaiter read from AskPage's bundle runs the GoBack step.
        ask.Bundle.GetBinarySerializedObject<DataAwaiter>(DataAwaiter.DefaultAwaiterKey).Complete(ask, "answer", "Ann");

        Assert.Same(root, Assert.Single(navigation.Pages));
        var returned = root.Bundle.GetBinarySerializedObject<DataAwaiter>(DataAwaiter.DefaultAwaiterKey);
        Assert.Equal("Ann", returned.GetElement("answer"));
        // The value from before the show survives the trip.
        Assert.Equal(1, returned.GetElement("step"));
    }

    [Fact]
    public void DataAwaiterNavigationForms()
    {
        var navigation = new NavigationStack();
        var root = Show<HomePage>(navigation);
        var awaiter = DataAwaiter.Init(root, null);
        awaiter.SetElement("k", 1);

        awaiter.Show<AskPage, string>(navigation, "q", "x");
        awaiter.Show<HomePage>(navigation);
        awaiter.Show<HomePage>(navigation);
        // The three shows build Home, Ask, Home, Home; only AskPage got q.
        Assert.Equal("x", ((RecordingPage)navigation.Pages[1]).Bundle.Get<string>("q"));
        awaiter.GoBack(navigation);
        awaiter.GoBackTo<AskPage>(navigation);
        // GoBack pops one page and GoBackTo then pops to AskPage, leaving two.
        Assert.Equal(new[] { typeof(HomePage), typeof(AskPage) }, Types(navigation));
        awaiter.GoBackToRoot(navigation);
        Assert.Equal(1, root.Bundle.GetBinarySerializedObject<DataAwaiter>(DataAwaiter.DefaultAwaiterKey).GetElement("k"));
    }
}
