/*
 * Shared logging helpers and the thread launcher used by the Level1 parent classes.
 * PerformThreadOperation packs a delegate and its arguments into ThreadParameters and starts a new
 * background thread for each call. ThreadOperation unpacks them, logs the start and end, and
 * invokes the delegate.
 */
using System;

using CommonObjects.Level0;

namespace CommonObjects.Level1
{
    internal static class ParentFunctions
    {
        /// <summary>
        /// Bundles what the thread needs, since ParameterizedThreadStart accepts a single object.
        /// </summary>
        private class ThreadParameters
        {
            internal FunctionType Type { get; set; }
            internal Delegate Function { get; set; }
            internal Object[] Arguments { get; set; }
        }

        internal static void LogInvalidObject(String moduleName, String functionName)
        {
            Logger.LogError(String.Format("{0}.{1}: JALNETIA object is wrong", moduleName, functionName));
        }

        internal static void LogParameters(String moduleName, String functionName, String format, params Object[] parameters)
        {
            // The number of placeholders in format must fit the parameters, or String.Format
            // throws FormatException.
            String parameterString = String.Format(format, parameters);
            String fullString = String.Format("{0}.{1}: {2}", moduleName, functionName, parameterString);
            Logger.LogInfo(fullString);
        }

        internal static void LogInvalidCallbackType(String moduleName, String functionName, CallbackType callbackType)
        {
            String str = String.Format("{0}.{1}: unknown callback type ({2})", moduleName, functionName, callbackType);
            Logger.LogError(str);
        }

        /// <summary>
        /// Returns as soon as the thread starts, so the caller neither waits nor gets a result.
        /// Background threads do not keep the process alive.
        /// </summary>
        internal static void PerformThreadOperation(FunctionType functionType, Delegate function, params Object[] arguments)
        {
            ThreadParameters threadParameter = new ThreadParameters();
            threadParameter.Type = functionType;
            threadParameter.Function = function;
            threadParameter.Arguments = arguments;

            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ThreadOperation));
            thread.IsBackground = true;
            thread.Name = "INPUT";
            thread.Start(threadParameter);
        }

        private static void ThreadOperation(Object parameter)
        {
            try
            {
                ThreadParameters threadParameter = parameter as ThreadParameters;
                if (threadParameter == null)
                {
                    Logger.LogError("Thread parameters are null");
                    return;
                }

                FunctionType type = threadParameter.Type;
                Delegate function = threadParameter.Function;
                Object[] arguments = threadParameter.Arguments;

                if (function == null)
                {
                    Logger.LogError("Thread function delegate is null");
                    return;
                }

                if (arguments == null)
                {
                    Logger.LogError("Thread function arguments are null");
                    return;
                }

                Logger.LogInfo(String.Format("Performing {0} - start", type));

                // DynamicInvoke binds the arguments by position and runs every handler of a
                // multicast delegate. If one handler throws, the exception is wrapped in
                // TargetInvocationException and the remaining handlers are skipped.
                function.DynamicInvoke(arguments);

                Logger.LogInfo(String.Format("Performing {0} - end", type));
            }
            catch (Exception exception)
            {
                // Exceptions are logged instead of escaping, because an unhandled exception on
                // this thread would end the process.
                Logger.LogError(exception.ToString());
            }
        }
    }
}
