/*
 * Checks the token rules of the cancellation controllers: each new token cancels the one it
 * replaces and unbinding cancels the current one, unbinding with no token made passes, and a
 * page's controller gives each new Scenario a cancellable token while cancelling the previous,
 * until it is detached.
 */
using System.Threading;
using SolmeTix.Extended.Core;
using Xunit;

public class ControllerTests
{
    class PageController : CancellableController<ExtendedPageVM>
    {
        /// <summary>
        /// Exposes the protected RecreateToken to the test.
        /// </summary>
        public CancellationToken NewToken() => RecreateToken();
    }

    class ViewController : CancellableBindingController<object, ExtendedPageVM>
    {
        public CancellationToken NewToken() => RecreateToken();
    }

    [Fact]
    public void RecreateCancelsTheReplacedTokenAndUnbindTheCurrent()
    {
        var controller = new PageController();
        controller.Attach(new HomePage());
        var first = controller.NewToken();
        var second = controller.NewToken();
        Assert.True(first.IsCancellationRequested);
        Assert.False(second.IsCancellationRequested);
        controller.Detach();
        Assert.True(second.IsCancellationRequested);

        var view = new ViewController();
        view.Attach(new HomePage());
        first = view.NewToken();
        second = view.NewToken();
        Assert.True(first.IsCancellationRequested);
        view.Detach();
        Assert.True(second.IsCancellationRequested);
    }

    [Fact]
    public void UnbindWithNoTokenMade()
    {
        // Passes when neither Detach throws.
        var controller = new ExtendedPageVMScenarioCancellationController();
        controller.Attach(new HomePage());
        controller.Detach();
        var view = new ViewController();
        view.Attach(new HomePage());
        view.Detach();
    }

    [Fact]
    public void NewScenarioGetsAFreshTokenAndCancelsThePrevious()
    {
        var page = new HomePage { Scenario = Scenario.Init(null) };
        var first = page.Scenario;
        var controller = new ExtendedPageVMScenarioCancellationController();
        controller.Attach(page);
        // A scenario set before Attach already gets a cancellable token.
        Assert.True(first.Token.CanBeCanceled);

        var second = Scenario.Init(page);
        page.Scenario = second;
        Assert.True(first.Token.IsCancellationRequested);
        Assert.False(second.Token.IsCancellationRequested);

        // Setting null still cancels the current scenario's token.
        page.Scenario = null;
        Assert.True(second.Token.IsCancellationRequested);

        controller.Detach();
        var third = Scenario.Init(page);
        page.Scenario = third;
        // After Detach a new scenario gets a token that cannot be cancelled, so the controller no
        // longer follows the page.
        Assert.False(third.Token.CanBeCanceled);
    }
}
