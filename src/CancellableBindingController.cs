/*
 * Gives binding controllers a cancellation source that subclasses swap through RecreateToken for
 * each new piece of work, and Unbind cancels it so pending work stops.
 */
namespace SolmeTix.Extended.Core
{
    using SolmeTix.Presentation;
    using SolmeTix.SystemExtentions;
    using System.Threading;

    public abstract class CancellableBindingController<VIEW, FRAME>
        : BindingController<VIEW, FRAME>
        where VIEW : class
    {
        #region Fields

        /// <summary>
        /// Only assigned by RecreateToken, so Token, CTS and Cancelled depend on it having been
        /// called first.
        /// </summary>
        private CancellationTokenSource _cts;

        #endregion

        #region Protected

        protected CancellationTokenSource CTS => _cts;

        protected CancellationToken Token => _cts.Token;

        protected CancellationToken RecreateToken() => (_cts = _cts.Recreate()).Token;

        protected bool Cancelled => _cts.IsCancellationRequested;

        #endregion

        #region Overrides

        protected override void Unbind()
        {
            _cts?.Cancel();
            base.Unbind();
        }

        #endregion
    }
}
