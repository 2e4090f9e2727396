using System;

namespace System
{
    /// <summary>
    /// Extensions used on instances of objects.
    /// </summary>
    public static class AMGObjectExtensions
    {
        /// <summary>
        /// Ensures that an object is not null, otherwise it throws an <see cref="ArgumentNullException"/>.
        /// </summary>
        /// <typeparam name="T">Type of instance being checked - must be a reference type.</typeparam>
        /// <param name="instance">Instance to check for null-ness.</param>
        /// <param name="parameterName">Name of parameter being checked - will be used in thrown exception.</param>
        /// <param name="message">Message to include in thrown exception.</param>
        /// <exception cref="ArgumentNullException">Thrown when the instance is found to be null.</exception>
        /// <exception cref="ArgumentNullException">Thrown when the parameterName is found to be null.</exception>
        public static void ThrowIfNull<T>(this T instance, string parameterName, string message = null) where T : class
        {
            // The parameter name is checked only on the failure path, so a valid instance never
            // pays for that check.
            if(instance == null)
            {
                // A null parameter name is reported as its own ArgumentNullException before the
                // one for the instance.
                parameterName.ThrowIfNull("parameterName");

                if (message != null)
                    throw new ArgumentNullException(parameterName, message);
                else
                    throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// Throws ArgumentException when the condition is true. The name and the condition are
        /// checked before the condition is evaluated, so a null argument fails even when the value
        /// would be valid.
        /// </summary>
        public static void ThrowIf<T>(this T instance, Func<T, bool> condition, string parameterName, string message = null)
        {
            parameterName.ThrowIfNull("parameterName");
            condition.ThrowIfNull("condition");

            if (condition(instance))
            {
                // When no message is given, a generic text is used so the exception always has a
                // message.
                throw new ArgumentException((message ?? "Argument is invalid"), parameterName);
            }
        }

        /// <summary>
        /// Same contract as ThrowIf, but it throws ArgumentOutOfRangeException so that callers can
        /// tell range errors apart.
        /// </summary>
        public static void ThrowOutOfRangeIf<T>(this T instance, Func<T, bool> condition, string parameterName, string message = null)
        {
            parameterName.ThrowIfNull("parameterName");
            condition.ThrowIfNull("condition");

            if (condition(instance))
            {
                // The message may be null, in which case the default text of
                // ArgumentOutOfRangeException is used.
                throw new ArgumentOutOfRangeException(parameterName, message);
            }
        }
    }
}
