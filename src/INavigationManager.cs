using System;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// The platform's page navigation. Each call fills the bundle of the page it shows or returns
    /// to through inflateBundle, then calls completion with that page and bundle.
    /// </summary>
    public interface INavigationManager
    {
        void ShowView<VM>(NavParams navParams, TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM, new();

        void GoBack<VM>(Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM;

        /// <summary>
        /// Goes back to the nearest page of type VM.
        /// </summary>
        void GoBackTo<VM>(TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM;

        void GoBackToRoot<VM>(Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM;

        void GoBackToRootAndShowView<VM>(bool addToBackStack, TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM, new();
    }
}
