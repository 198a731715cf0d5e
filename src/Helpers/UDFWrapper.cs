using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MimeRo.Helpers
{
    /// <summary>
    /// Runs worksheet functions so errors never reach Excel; failures and static mode return
    /// placeholder values.
    /// </summary>
    internal class UDFWrapper
    {
        /// <summary>
        /// Shared 1x1 array holding 1; callers get the same instance, so it must not be modified.
        /// </summary>
        public static readonly object[,] StaticArray = {{1}};

        /// <summary>
        /// Results of the functions run with cache: true, keyed by GetCacheKey, so a result is
        /// handed only to a later call of the same function with the same argument values.
        /// </summary>
        private static readonly Hashtable Cache = new Hashtable(StructuralComparisons.StructuralEqualityComparer);

        private const int MaxCachedResults = 10000;

        internal static T SafelyRunUdf<T>(Func<T> udf, bool functionCanReturnStaticValues = true, bool cache = false)
        {
            try
            {
                // While static values are requested, the function body is not run at all unless
                // the caller opts out.
                if (UDFHelpers.ShouldReturnStaticValues() && functionCanReturnStaticValues)
                {
                    return GetStaticValue<T>();
                }
                if (!cache)
                {
                    return udf.Invoke();
                }
                // Label texts depend on the separators too, so they are part of the key.
                var numberFormat = AddinModule.CurrentInstance?.CurrentNumberFormatInfo;
                object key = GetCacheKey(udf, numberFormat?.NumberDecimalSeparator, numberFormat?.NumberGroupSeparator);
                lock (Cache)
                {
                    if (Cache.ContainsKey(key))
                    {
                        return (T)Cache[key];
                    }
                }
                T result = udf.Invoke();
                lock (Cache)
                {
                    if (Cache.Count >= MaxCachedResults)
                    {
                        Cache.Clear();
                    }
                    Cache[key] = result;
                }
                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                // On failure the placeholder is returned instead of an Excel error value.
                return GetStaticValue<T>();
            }
        }

        /// <summary>
        /// The placeholder: StaticArray for an array result, otherwise 1.
        /// </summary>
        private static T GetStaticValue<T>()
        {
            return typeof(T) == typeof(object[,]) ? (T)(object)StaticArray : (T)Convert.ChangeType(1, typeof(T));
        }

        /// <summary>
        /// The function body and every value it captured (the worksheet function's arguments),
        /// with arrays copied out element by element, followed by the extra values.
        /// </summary>
        private static object GetCacheKey(Delegate udf, params object[] extra)
        {
            var key = new List<object> { udf.Method };
            if (udf.Target != null)
            {
                key.AddRange(udf.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                                .OrderBy(field => field.Name)
                                .Select(field => GetKeyValue(field.GetValue(udf.Target))));
            }
            key.AddRange(extra);
            return key.ToArray();
        }

        private static object GetKeyValue(object value)
        {
            if (!(value is Array array))
            {
                return value;
            }
            var copy = new List<object>();
            for (int dimension = 0; dimension < array.Rank; dimension++)
            {
                copy.Add(array.GetLength(dimension));
            }
            copy.AddRange(array.Cast<object>().Select(GetKeyValue));
            return copy.ToArray();
        }

        internal static object SafelyRunUdf(Func<object> udf, bool functionCanReturnStaticValues = true)
        {
            try
            {
                if (UDFHelpers.ShouldReturnStaticValues() && functionCanReturnStaticValues)
                {
                    return 1;
                }

                return udf.Invoke();
            }
            catch (Exception ex)
            {
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));

                return 1;
            }
        }
    }
}
