/*
 * Defines a notification that can be awaited for a result or closed.
 */
using System.Threading.Tasks;

namespace SolmeTix.Extended.Core
{
    public interface INotification
    {
        /// <summary>
        /// The result is a nullable bool, so it may be null rather than true or false.
        /// </summary>
        Task<bool?> WaitForResult();

        void Close();
    }
}
