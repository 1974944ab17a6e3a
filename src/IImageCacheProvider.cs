namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// Provides lightweight methods to save and restore cached images
    /// </summary>
    public interface IImageCacheProvider
    {
        /// <summary>
        /// Try pattern: a false return means there is no usable cached image for these bounds.
        /// </summary>
        bool TryRestoreImage<T>(byte[] data, int maxHeight, int maxWidth, out T image) where T : class;
        void SaveImage<T>(byte[] data, int maxHeight, int maxWidth, T image) where T : class;
    }
}
