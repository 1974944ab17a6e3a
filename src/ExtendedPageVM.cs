using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolmeTix.Presentation;
using SolmeTix.SystemExtentions;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// Page view model. Its scenario comes in through the bundle that PassArguments or
    /// RestoreState gets, and goes out through SaveState.
    /// </summary>
    public class ExtendedPageVM : IExtendablePageVM
    {
        Scenario _scenario;

        /// <summary>
        /// Requested view extensions by type; each is null until the view attaches it.
        /// </summary>
        readonly Dictionary<Type, object> _extensions = new Dictionary<Type, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action<IType> ExtentionRequested;

        public event Action<bool> PageForegroundStateChanged;

        public string Tag { get; set; }

        public ITextFrame Title { get; set; }

        /// <summary>
        /// This page's own navigation.
        /// </summary>
        public INavigationManager NavigationManager { get; set; }

        /// <summary>
        /// The app-wide navigation, which also shows dialogs.
        /// </summary>
        public IGlobalNavigationManager GlobalNavigationManager { get; set; }

        public Scenario Scenario
        {
            get => _scenario;
            set
            {
                _scenario = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Scenario)));
            }
        }

        public virtual void PassArguments(IPageVMBundle bundle) => Scenario = bundle.GetScenario();

        public virtual void RestoreState(IPageVMBundle bundle) => Scenario = bundle.GetScenario();

        public virtual void SaveState(IPageVMBundle bundle) => bundle.SetScenario(Scenario);

        /// <summary>
        /// Records the request and raises ExtentionRequested, so the view can attach the extension
        /// before it is returned; null when the view attached none.
        /// </summary>
        public T RequestViewExtension<T>() where T : class
        {
            if (!_extensions.ContainsKey(typeof(T)))
                _extensions[typeof(T)] = null;

            ExtentionRequested?.Invoke(new TypeOf<T>());

            return (T)_extensions[typeof(T)];
        }

        public bool IsExtentionRequested<T>() where T : class => _extensions.ContainsKey(typeof(T));

        /// <summary>
        /// Called by the view to hand the page the extension it requested.
        /// </summary>
        public void AttachViewExtension<T>(T extension) where T : class => _extensions[typeof(T)] = extension;

        /// <summary>
        /// Called by the platform when the page comes to the top (true) or is covered (false).
        /// </summary>
        public void SetForegroundState(bool isForeground) => PageForegroundStateChanged?.Invoke(isForeground);
    }
}
