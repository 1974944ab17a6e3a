namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// The platform's bundle, which carries a page's arguments and saved state.
    /// </summary>
    public interface IPageVMBundle
    {
        void SetByteArray(string key, byte[] value);

        byte[] GetByteArray(string key, byte[] defaultValue);

        void Set<T>(string key, T value);

        void SetAbstract(string key, object value);

        /// <summary>
        /// Reads what Set or SetAbstract wrote under key, or T's default.
        /// </summary>
        T Get<T>(string key);
    }
}
