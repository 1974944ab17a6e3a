// Stand-in for SolmeTix.SystemExtentions, the maker's helper library, which can't be had here: the
// type handle, the platform's main-thread dispatcher and the extension methods that
// SolmeTix.Extended.Core calls. JSON goes through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SolmeTix.SystemExtentions
{
    /// <summary>
    /// A handle on a type, passed between a page and its view.
    /// </summary>
    public interface IType
    {
        Type Type { get; }
    }

    public sealed class TypeOf<T> : IType
    {
        public Type Type => typeof(T);
    }

    /// <summary>
    /// The platform's main thread. Here the caller's thread stands for it: actions run at once.
    /// </summary>
    public static class Dispatcher
    {
        public static void RunOnMainThread(Action action) => action();
    }

    public static class Extensions
    {
        /// <summary>
        /// Serves dictionaries (collections of pairs) and byte arrays alike.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
            => collection == null || collection.Count == 0;

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            => dictionary.TryGetValue(key, out var value) ? value : default(TValue);

        /// <summary>
        /// Merges source into target; a key already there takes the value from source.
        /// </summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
        {
            foreach (var entry in source)
                target[entry.Key] = entry.Value;
        }

        /// <summary>
        /// Cancels the old source, if any, and returns a new one.
        /// </summary>
        public static CancellationTokenSource Recreate(this CancellationTokenSource source)
        {
            source?.CancelSafety();
            return new CancellationTokenSource();
        }

        public static void CancelSafety(this CancellationTokenSource source)
        {
            try
            {
                source.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Runs action on the main thread once task has run to completion; a cancelled or faulted
        /// task runs nothing.
        /// </summary>
        public static void OnCompletedOnUI(this Task task, Action action)
            => task.ContinueWith(_ => Dispatcher.RunOnMainThread(action), TaskContinuationOptions.OnlyOnRanToCompletion);

        /// <summary>
        /// A null string gives T's default.
        /// </summary>
        public static T OfJson<T>(this string json)
            => json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);

        public static string AsJson(this object value) => JsonConvert.SerializeObject(value);
    }
}
