using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SolmeTix.SystemExtentions;

namespace SolmeTix.Extended.Core
{
    /// <summary>
    /// Serialization helper.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// Shared formatter instance.
        /// </summary>
        public static readonly IFormatter SharedFormatter = new BinaryFormatter();

        /// <summary>
        /// Serializes scenario into byte array.
        /// </summary>
        public static byte[] ToBytes(this Scenario scenario)
        {
            if (scenario == null)
                return null;

            using (var ms = new MemoryStream())
            {
                try
                {
                    SharedFormatter.Serialize(ms, scenario);
                    return ms.ToArray();
                }
                catch (SerializationException serializationException)
                {
                    throw new SerializationException(
                        "Scenario can not be serialized. \r\n" +
                        "Perhaps you have closure on non-serializable object references in START or THEN methods like ExtendedPageVM or references on another class without Serializable attribute. \r\n" +
                        "Remove closure and use only serializable types in Scenario results.",
                        serializationException);
                }
                finally
                {
                    ms.Dispose();
                }
            }
        }

        /// <summary>
        /// Deserializes scenario from byte array.
        /// </summary>
        public static Scenario FromBytes(byte[] serialized)
        {
            if (serialized.IsNullOrEmpty())
                return null;

            using (var ms = new MemoryStream(serialized))
            {
                return (Scenario)SharedFormatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// Save scenario in PageVM bundle. The scenario is serialized as byte array.
        /// </summary>
        /// <param name="bundle"></param>
        /// <param name="scenario"></param>
        /// <param name="key"></param>
        public static void SetScenario(this IPageVMBundle bundle, Scenario scenario, string key = Scenario.DefaultScenarioKey)
        {
            bundle.SetByteArray(key, scenario.ToBytes());
        }

        /// <summary>
        /// Gets scenario from PageVM bundle. The scenario is deserialized from byte array.
        /// </summary>
        /// <param name="bundle"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Scenario GetScenario(this IPageVMBundle bundle, string key = Scenario.DefaultScenarioKey)
        {
            return FromBytes(bundle.GetByteArray(key, null));
        }

        /// <summary>
        /// Serializes object into a byte array and saves it into the bundle.
        /// With this method you can serialize bundle objects or PageVM stack data.
        /// </summary>
        /// <param name="bundle"></param>
        /// <param name="obj">Object to serialize.</param>
        /// <param name="key"></param>
        public static void SetBinarySerializedObject(this IPageVMBundle bundle, object obj, string key)
        {
            using (var ms = new MemoryStream())
            {
                try
                {
                    SharedFormatter.Serialize(ms, obj);
                    bundle.SetByteArray(key, ms.ToArray());
                }
                catch (SerializationException serializationException)
                {
                    throw new SerializationException(
                        "Object can not be serialized. \r\n" +
                        "Perhaps you have closure on non-serializable object references like ExtendedPageVM or references on another class without Serializable attribute.",
                        serializationException);
                }
                finally
                {
                    ms.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves a DataAwaiter in the bundle as a serialized object, so a page reads it back with
        /// GetBinarySerializedObject&lt;DataAwaiter&gt;.
        /// </summary>
        public static void SetAwaiter(this IPageVMBundle bundle, DataAwaiter awaiter, string key)
        {
            bundle.SetBinarySerializedObject(awaiter, key);
        }

        /// <summary>
        /// Gets an object from the bundle and deserializes it.
        /// With this method you can serialize bundle objects or PageVM stack data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bundle"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T GetBinarySerializedObject<T>(this IPageVMBundle bundle, string key) where T : class
        {
            if (bundle == null)
            {
                return default(T);
            }

            var data = bundle.GetByteArray(key, null);
            if (data.IsNullOrEmpty())
            {
                return default(T);
            }

            using (var ms = new MemoryStream(data))
            {
                return (T)SharedFormatter.Deserialize(ms);
            }
        }
    }
}
