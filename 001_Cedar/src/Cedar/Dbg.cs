using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Cedar
{
    /// <summary>
    /// Checks of a caller's state and parameters: each method names a fault and throws when it
    /// holds. A failed condition names the method it belongs to in its message.
    /// </summary>
    public static class Dbg
    {
        public static void ConditionNull(Object obj, string message)
        {
            if (obj == null)
                Fail(message, 1);
        }

        /// <summary>
        /// skipFrames counts the frames above the caller, so that a helper's check names the
        /// method that called the helper.
        /// </summary>
        public static void ConditionNull(Object obj, string message, int skipFrames)
        {
            if (obj == null)
                Fail(message, 1 + skipFrames);
        }

        public static void ConditionNotNull(Object obj, string message)
        {
            if (obj != null)
                Fail(message, 1);
        }

        public static void ConditionPositive(bool condition, string message)
        {
            if (condition)
                Fail(message, 1);
        }

        public static void ConditionNegative(bool condition, string message)
        {
            if (!condition)
                Fail(message, 1);
        }

        public static void ParameterIsNull(Object obj, string name)
        {
            if (obj == null)
                throw new ArgumentNullException(name);
        }

        public static void ParameterIsVoidString(string str, string name)
        {
            if (String.IsNullOrEmpty(str))
                throw new ArgumentException("The string is null or empty", name);
        }

        public static void ParameterType(Object obj, Type type, string name)
        {
            if (!type.IsInstanceOfType(obj))
                throw new ArgumentException("The parameter is not a " + type.Name, name);
        }

        /// <summary>
        /// Frame 0 is this method and frame 1 the check that called it, so frame 1 + skipFrames
        /// is the method that the fault belongs to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Fail(string message, int skipFrames)
        {
            var method = new StackFrame(1 + skipFrames).GetMethod();
            throw new InvalidOperationException(method.Name + ": " + message);
        }
    }
}
