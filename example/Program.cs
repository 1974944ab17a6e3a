// Plays the app's part: a root page and a page that asks for a value, shown through the
// navigation stand-in in stubs/ (the platform's navigation, with no views).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SolmeTix.Extended.Core;
using SolmeTix.Platform;

/// <summary>
/// On each return the page reads a DataAwaiter from its bundle under the default key and prints the
/// answer only when one was read, so plain shows print nothing.
/// </summary>
class RootPage : ExtendedPageVM
{
    public override void PassArguments(IPageVMBundle bundle)
    {
        base.PassArguments(bundle);
        var awaiter = bundle.GetBinarySerializedObject<DataAwaiter>(DataAwaiter.DefaultAwaiterKey);
        if (awaiter != null)
            Console.WriteLine($"root page: the awaiter came back with answer={awaiter.GetElement("answer")}");
    }
}

class AskPage : ExtendedPageVM
{
    DataAwaiter _awaiter;

    public override void PassArguments(IPageVMBundle bundle)
    {
        base.PassArguments(bundle);
        _awaiter = bundle.GetBinarySerializedObject<DataAwaiter>(DataAwaiter.DefaultAwaiterKey);
        // The question comes as a bundle parameter in the Scenario run and as an awaiter element
        // in the DataAwaiter run; PageVMBundle.Get gives null for a missing key, so the fallback
        // applies.
        var question = bundle.Get<string>("question") ?? _awaiter?.GetElement<string>("question");
        Console.WriteLine($"ask page: shown, asks \"{question}\"");
    }

    /// <summary>
    /// What the user does on this page.
    /// </summary>
    public void Answer(string value)
    {
        Console.WriteLine($"ask page: answers \"{value}\"");
        // Completes whichever flow brought the page here: the awaiter it was handed, otherwise the
        // page's scenario.
        if (_awaiter != null)
            _awaiter.Complete(this, "answer", value);
        else
            Scenario.Complete(this, "answer", value);
    }
}

static class Program
{
    static void Main()
    {
        var navigation = new NavigationStack();
        // The root goes onto the empty stack; with no inflater its bundle is empty.
        navigation.ShowView<RootPage>(NavParams.AddToBackStack, null, null, null);
        var root = navigation.Pages[0];

        Console.WriteLine("-- Scenario");
        // The chain pauses on AskPage after showing it; the Answer call below completes it there,
        // which runs the added value, the return to the root and the final print.
        Scenario.Init(root, (page, s) => { Console.WriteLine("root page: starts the scenario"); s.Complete(page); })
            .ThenShowWithParameter<AskPage>("question", "What is your name?")
            .ThenAddValue("source", "scenario")
            .ThenGoBackAndComplete()
            .Then((page, s) => Console.WriteLine($"{page.GetType().Name}: gathered answer={s.Get("answer")}, source={s.Get("source")}"))
            .Run();
        ((AskPage)navigation.Pages.Last()).Answer("Ann");

        Console.WriteLine("-- DataAwaiter");
        DataAwaiter.Init(root, new Dictionary<string, object> { ["question"] = "How old are you?" }, (page, a) => a.Complete(page))
            .ThenShow<AskPage>(NavigationManagerType.Default)
            .Then((page, a) => a.GoBack(page.NavigationManager))
            .Run();
        ((AskPage)navigation.Pages.Last()).Answer("42");

        Console.WriteLine("-- Cancelled delay");
        var delayed = Scenario.Init(root);
        // Set as the page's scenario so the cancellation controller the stack bound to root can
        // cancel its token when it is replaced.
        root.Scenario = delayed;
        delayed.ThenDelayAndComplete(300).Then((page, s) => Console.WriteLine("delayed step: completed")).Run();
        Console.WriteLine("root page: a step waits 300 ms; the page's scenario is replaced");
        root.Scenario = Scenario.Init(root);
        // 600 ms is twice the step's 300 ms, so the wait outlasts the delay.
        Thread.Sleep(600);
        Console.WriteLine($"delayed step: token cancelled={delayed.Token.IsCancellationRequested}");
    }
}
