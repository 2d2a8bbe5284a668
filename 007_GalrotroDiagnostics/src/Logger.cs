/*
 * Writes caller-tagged trace lines only when a per-user registry flag enables logging, caching
 * that flag after the first read. Log serializes callers under one lock and hands each line to
 * WriteTrace, which opens a Tracer per message.
 */
using System;
using System.Reflection;
using Galrotro.LogEngine;
using RegistryAccess;
using System.Diagnostics;

namespace Galrotro.Diagnostics
{
    public class Logger
    {
        private static object lockObject = new object();
        /// <summary>
        /// Null until the first Log call reads the registry, then reused by later calls.
        /// </summary>
        internal static bool? useLogging;

        private static void WriteTrace(string logMessage)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    tracer.WriteTraceLine(logMessage);
                }
                catch (Exception exp)
                {
                    string lastError = "WriteTrace: " + exp.ToString();
                    // A write failure goes to the same tracer's error output instead of
                    // propagating.
                    tracer.WriteErrorLine(lastError);
                }
            }
        }
        public static void Log(string Message)
        {
            lock (lockObject)
            {
                try
                {
                    if (useLogging == null)
                    {
                        string value = RegistryReader.ReadCurrentUserRegKey(@"software\galrotro\MyLocation", "useLogging");
                        // Only the exact string "1" enables logging; any other value keeps it off.
                        useLogging = value == "1" ? true : false;
                    }
                    if (useLogging == true)
                    {
                        StackTrace st = new StackTrace();
                        // Frame 1 is the method that called Log, so its name tags the line.
                        StackFrame sf = st.GetFrame(1);
                        MethodBase method = sf.GetMethod();
                        string tid = AppDomain.GetCurrentThreadId().ToString();
                        string messagePlus = DateTime.Now.Hour + ":" + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond + " " + tid + " " + method.Name + ": " + Message + "\r\n";
                        WriteTrace(messagePlus);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
