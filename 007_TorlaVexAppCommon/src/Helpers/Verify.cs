/*
 * Argument guards that throw instead of returning a result: a null or whitespace string gives
 * ArgumentException with the parameter name, a null object gives ArgumentNullException, and
 * ThrowIf throws ArgumentException with the given message when its condition is true.
 */
using System;

namespace TorlaVex.AppCommon.Helpers
{
    /// <summary>
    /// 参数校验
    /// </summary>
    public static class Verify
    {
        public static void IsNullOrWhiteSpace(string value, string paramName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value cannot be null or white space.", paramName);
            }
        }

        public static void IsNull(object value, string paramName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        public static void ThrowIf(bool condition, string message)
        {
            if (condition)
            {
                throw new ArgumentException(message);
            }
        }
    }
}
