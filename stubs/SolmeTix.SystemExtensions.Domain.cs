// Stand-in for SolmeTix.SystemExtensions.Domain, the maker's domain library, which can't be had
// here: the read-only dictionary that Scenario.GetReadonlyResults returns.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolmeTix.SystemExtensions.Domain
{
    /// <summary>
    /// A read-only view of a dictionary; empty for null.
    /// </summary>
    public class ReadonlyDictionary<TKey, TValue> : ReadOnlyDictionary<TKey, TValue>
    {
        public ReadonlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary ?? new Dictionary<TKey, TValue>())
        {
        }
    }
}
