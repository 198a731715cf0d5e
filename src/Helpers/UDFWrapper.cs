using System;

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

        internal static object[,] SafelyRunUdf(Func<object[,]> udf, bool functionCanReturnStaticValues = true)
        {
            try
            {
                // While static values are requested, the function body is not run at all unless
                // the caller opts out.
                if (UDFHelpers.ShouldReturnStaticValues() && functionCanReturnStaticValues)
                {
                    return StaticArray;
                }

                return udf.Invoke();
            }
            catch (Exception ex)
            {
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.FormatExceptionMessage(ex));
                // On failure the placeholder is returned instead of an Excel error value.
                return StaticArray;
            }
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
