using System;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// The app-wide navigation, which also shows dialogs above the pages.
    /// </summary>
    public interface IGlobalNavigationManager : INavigationManager
    {
        void ShowDialogView<VM>(TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM, new();
    }
}
