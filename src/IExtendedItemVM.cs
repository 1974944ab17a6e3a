/*
 * Declares an item view model that saves and restores its state through a page bundle.
 */
namespace SolmeTix.Extended.Core
{
    using SolmeTix.Presentation;
    using SolmeTix.SystemExtentions;

    public interface IExtendedItemVM : IBindingContext
    {
        void SaveState(IPageVMBundle bundle);

        void RestoreState(IPageVMBundle bundle);
    }
}
