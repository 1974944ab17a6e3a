/*
 * Defines a page view model contract: a tag and title, state saved to and restored from a bundle,
 * arguments passed in through a bundle, and typed view extensions with events.
 */
namespace SolmeTix.Extended.Core
{
    using SolmeTix.Presentation;
    using SolmeTix.SystemExtentions;
    using System;
    using System.ComponentModel;

    public interface IExtendablePageVM : IFrame, INotifyPropertyChanged, IBindingContext
    {
        #region Properties

        string Tag { get; }

        ITextFrame Title { get; }
        #endregion
        #region Methods

        void SaveState(IPageVMBundle bundle);

        void RestoreState(IPageVMBundle bundle);

        void PassArguments(IPageVMBundle bundle);

        /// <summary>
        /// The class constraint means each requested extension type must be a reference type.
        /// </summary>
        T RequestViewExtension<T>() where T : class;

        bool IsExtentionRequested<T>() where T : class;
        #endregion
        #region Events

        event Action<IType> ExtentionRequested;

        event Action<bool> PageForegroundStateChanged;
        #endregion

    }
}
