/*
 * Ties cancellation to the frame's current scenario: clearing the scenario cancels the existing
 * token source, and assigning one gives it a token from RecreateToken.
 */
namespace SolmeTix.Extended.Core
{
    using SolmeTix.Presentation;
    using SolmeTix.SystemExtentions;

    [RunsBeforeAll]
    public class ExtendedPageVMScenarioCancellationController : CancellableController<ExtendedPageVM>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Scenario), OnScenarioChanged);
            // Called once at bind time so that a scenario already set before the subscription also
            // gets a token.
            OnScenarioChanged();
        }

        void OnScenarioChanged()
        {
            var newScenario = Frame.Scenario;

            if (newScenario == null)
            {
                CTS?.CancelSafety();
            }
            else
            {
                newScenario.Token = RecreateToken();
            }
        }
    }
}
