// Stand-in for the platform's page navigation, which can't be had here: a back stack of page view
// models with no views. As the platform does for controllers marked RunsBeforeAll, it binds an
// ExtendedPageVMScenarioCancellationController to each page it shows and unbinds it when the page
// leaves the stack.
using System;
using System.Collections.Generic;
using SolmeTix.Extended.Core;

namespace SolmeTix.Platform
{
    public class NavigationStack : IGlobalNavigationManager
    {
        readonly IGlobalNavigationManager _global;
        readonly List<ExtendedPageVM> _pages = new List<ExtendedPageVM>();
        readonly HashSet<ExtendedPageVM> _dialogs = new HashSet<ExtendedPageVM>();
        readonly Dictionary<ExtendedPageVM, ExtendedPageVMScenarioCancellationController> _controllers
            = new Dictionary<ExtendedPageVM, ExtendedPageVMScenarioCancellationController>();

        /// <summary>
        /// Pages shown here get this stack as their NavigationManager and global (this stack when
        /// null) as their GlobalNavigationManager.
        /// </summary>
        public NavigationStack(IGlobalNavigationManager global = null)
        {
            _global = global ?? this;
        }

        /// <summary>
        /// The back stack, root first; dialogs stand in it above the pages they cover.
        /// </summary>
        public IReadOnlyList<ExtendedPageVM> Pages => _pages;

        public bool IsDialog(ExtendedPageVM page) => _dialogs.Contains(page);

        public void ShowView<VM>(NavParams navParams, TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM, new()
        {
            var page = new VM { NavigationManager = this, GlobalNavigationManager = _global };
            var bundle = HandBundle(page, inflateBundle);

            if (navParams != NavParams.AddToBackStack && _pages.Count > 0)
                PopTo(_pages.Count - 2);
            Push(page);

            completion?.Invoke(page, bundle);
        }

        public void ShowDialogView<VM>(TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM, new()
        {
            ShowView<VM>(NavParams.AddToBackStack, style, inflateBundle, (page, bundle) =>
            {
                _dialogs.Add(page);
                completion?.Invoke(page, bundle);
            });
        }

        public void GoBack<VM>(Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM
            => ReturnTo(_pages.Count - 2, inflateBundle, completion);

        public void GoBackTo<VM>(TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM
        {
            var index = _pages.Count - 2;
            while (index >= 0 && !(_pages[index] is VM))
                index--;

            ReturnTo(index, inflateBundle, completion);
        }

        public void GoBackToRoot<VM>(Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM
            => ReturnTo(0, inflateBundle, completion);

        public void GoBackToRootAndShowView<VM>(bool addToBackStack, TransitionStyle style, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM, new()
        {
            PopTo(0);
            ShowView(addToBackStack ? NavParams.AddToBackStack : NavParams.None, style, inflateBundle, completion);
        }

        /// <summary>
        /// Pops the pages above index and hands the page there a new bundle; does nothing when
        /// there is no such page.
        /// </summary>
        void ReturnTo<VM>(int index, Action<IPageVMBundle> inflateBundle, Action<VM, IPageVMBundle> completion) where VM : ExtendedPageVM
        {
            if (index < 0 || index >= _pages.Count)
                return;

            PopTo(index);
            var page = _pages[index];
            var bundle = HandBundle(page, inflateBundle);
            page.SetForegroundState(true);

            completion?.Invoke((VM)page, bundle);
        }

        static IPageVMBundle HandBundle(ExtendedPageVM page, Action<IPageVMBundle> inflateBundle)
        {
            var bundle = new PageVMBundle();
            inflateBundle?.Invoke(bundle);
            page.PassArguments(bundle);
            return bundle;
        }

        void Push(ExtendedPageVM page)
        {
            if (_pages.Count > 0)
                _pages[_pages.Count - 1].SetForegroundState(false);

            _pages.Add(page);
            var controller = new ExtendedPageVMScenarioCancellationController();
            controller.Attach(page);
            _controllers[page] = controller;
            page.SetForegroundState(true);
        }

        /// <summary>
        /// Removes the pages above index, unbinding their controllers.
        /// </summary>
        void PopTo(int index)
        {
            while (_pages.Count > index + 1)
            {
                var page = _pages[_pages.Count - 1];
                _pages.RemoveAt(_pages.Count - 1);
                _dialogs.Remove(page);
                _controllers[page].Detach();
                _controllers.Remove(page);
            }
        }
    }
}
