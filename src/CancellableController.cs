/*
 * Applies the same cancellation pattern to frame controllers: RecreateToken replaces the source
 * and returns its token, and Unbind cancels whichever source is current.
 */
namespace SolmeTix.Extended.Core
{
    using SolmeTix.Presentation;
    using SolmeTix.SystemExtentions;
    using System.Threading;

    public abstract class CancellableController<T>
        : FrameController<T>
    {
        #region Fields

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
            // The null-conditional call lets Unbind run even if RecreateToken was never called.
            _cts?.Cancel();
            base.Unbind();
        }

        #endregion
    }
}
