// Stand-in for the platform's page bundle, which carries a page's arguments and saved state: here
// a plain dictionary.
using System.Collections.Generic;
using SolmeTix.Extended.Core;

namespace SolmeTix.Platform
{
    public class PageVMBundle : Dictionary<string, object>, IPageVMBundle
    {
        public void SetByteArray(string key, byte[] value) => this[key] = value;

        public byte[] GetByteArray(string key, byte[] defaultValue)
            => TryGetValue(key, out var value) ? (byte[])value : defaultValue;

        public void Set<T>(string key, T value) => this[key] = value;

        public void SetAbstract(string key, object value) => this[key] = value;

        public T Get<T>(string key) => TryGetValue(key, out var value) ? (T)value : default(T);
    }
}
