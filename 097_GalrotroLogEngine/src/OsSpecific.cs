/*
 * Collects process memory figures into fixed-width text blocks and wraps native Windows calls for
 * thread ids, high-resolution timing and working-set trimming. FlushMemory and GetPerformanceData
 * read a Process snapshot and pass each figure through FormatNumber into right-aligned
 * 15-character columns, and failures come back as exception text rather than being thrown.
 * GetPerformanceData keeps a static performance counter created on its first full call, plus a
 * static flag that stops further attempts once creating it has failed. The static constructor
 * fills the directory separator string before any member is used.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Galrotro.LogEngine
{
    /// <summary>
    /// PlatformSpecific.
    /// </summary>
    public static class OsSpecific
    {
        /// <summary>
        /// name of the directory separator string.
        /// </summary>
        private static string directorySeparatorString;

        /// <summary>
        /// PerformanceCounter.
        /// </summary>
        private static PerformanceCounter pc;

        /// <summary>
        /// Ignore category .NET CLR Memory.
        /// </summary>
        private static bool ignoreCategoryNetClrMemory = false;

        /// <summary>
        /// Gets DirectorySeparatorString.
        /// </summary>
        /// <value>DirectorySeparatorString - char.</value>
        public static string DirectorySeparatorString
        {
            get
            {
                return directorySeparatorString;
            }
        }

        /// <summary>
        /// Reduces the PM-number as much as posible
        /// in the process before obtaining the string.
        /// </summary>
        /// <returns><see langword="string"/>.</returns>
        public static string FlushMemory()
        {
            try
            {
                StringBuilder sb = new StringBuilder(1000);
                // The nine figures are copied into locals first, so the comparison after trimming
                // has fixed baselines.
                Process currentProcess = Process.GetCurrentProcess();

                long physicalMemUsage;
                long peakPhysicalMemUsage;
                long peakPagedMemoryUsage;
                long peakVirtualMemoryUsage;
                long nonPagedSystemMemory;
                long pagedMemoryUsage;
                long pagedSystemMemory;
                long privateMemory;
                long virtualMemoryUsage;

                physicalMemUsage      = currentProcess.WorkingSet64;
                peakPhysicalMemUsage  = currentProcess.PeakWorkingSet64;
                peakPagedMemoryUsage  = currentProcess.PeakPagedMemorySize64;
                peakVirtualMemoryUsage= currentProcess.PeakVirtualMemorySize64;
                nonPagedSystemMemory  = currentProcess.NonpagedSystemMemorySize64;
                pagedMemoryUsage      = currentProcess.PagedMemorySize64;
                pagedSystemMemory     = currentProcess.PagedSystemMemorySize64;
                privateMemory         = currentProcess.PrivateMemorySize64;
                virtualMemoryUsage    = currentProcess.VirtualMemorySize64;
                
                sb.AppendLine("Before FlushMemory..");
                sb.Append("Physical memory usage:     ").AppendLine(FormatNumber(physicalMemUsage));
                sb.Append("Peak physical memory usage:").AppendLine(FormatNumber(peakPhysicalMemUsage));
                sb.Append("Peak paged memory usage:   ").AppendLine(FormatNumber(peakPagedMemoryUsage));
                sb.Append("Peak virtual memory usage: ").AppendLine(FormatNumber(peakVirtualMemoryUsage));
                sb.Append("Nonpaged system memory:    ").AppendLine(FormatNumber(nonPagedSystemMemory));
                sb.Append("Paged memory allocated:    ").AppendLine(FormatNumber(pagedMemoryUsage));
                sb.Append("Pageable system memory:    ").AppendLine(FormatNumber(pagedSystemMemory));
                sb.Append("Private memory allocated:  ").AppendLine(FormatNumber(privateMemory));
                sb.Append("Virtual memory allocated:  ").AppendLine(FormatNumber(virtualMemoryUsage));

                // This blocks until the finalizer queue has been processed. It doesn't itself
                // start a collection.
                System.GC.WaitForPendingFinalizers();

                // Passing -1 for both the minimum and the maximum is the Win32 way of asking the
                // system to trim the process working set as far as it can.
                SetProcessWorkingSetSize(
                    currentProcess.Handle,
                    new IntPtr(-1),
                    new IntPtr(-1));

                sb.AppendLine("After ..");

                // The line lists how many collections generations 0, 1 and 2 have had so far, e.g.
                // "CollectionCount: 12, 3, 1".
                sb.Append("CollectionCount: ").Append(System.GC.CollectionCount(0).ToString());
                sb.Append(", ").Append(System.GC.CollectionCount(1).ToString());
                sb.Append(", ").AppendLine(System.GC.CollectionCount(2).ToString());

                currentProcess.Dispose();
                // A Process object keeps the values it first read, so a fresh object is fetched to
                // get the figures after trimming.
                currentProcess = Process.GetCurrentProcess();

                // Each line holds two 15-wide columns: the new value, then old minus new, so a
                // positive delta is memory released. For example, a working set dropping from
                // 50,000,000 to 30,000,000 bytes prints 30,000,000 then 20,000,000.
                sb.Append("Physical memory usage:     ").Append(FormatNumber(currentProcess.WorkingSet64)).AppendLine(FormatNumber(physicalMemUsage - currentProcess.WorkingSet64));
                sb.Append("Peak physical memory usage:").Append(FormatNumber(currentProcess.PeakWorkingSet64)).AppendLine(FormatNumber(peakPhysicalMemUsage - currentProcess.PeakWorkingSet64));
                sb.Append("Peak paged memory usage:   ").Append(FormatNumber(currentProcess.PeakPagedMemorySize64)).AppendLine(FormatNumber(peakPagedMemoryUsage - currentProcess.PeakPagedMemorySize64));
                sb.Append("Peak virtual memory usage: ").Append(FormatNumber(currentProcess.PeakVirtualMemorySize64)).AppendLine(FormatNumber(peakVirtualMemoryUsage - currentProcess.PeakVirtualMemorySize64));
                sb.Append("Nonpaged system memory:    ").Append(FormatNumber(currentProcess.NonpagedSystemMemorySize64)).AppendLine(FormatNumber(nonPagedSystemMemory - currentProcess.NonpagedSystemMemorySize64));
                sb.Append("Paged memory allocated:    ").Append(FormatNumber(currentProcess.PagedMemorySize64)).AppendLine(FormatNumber(pagedMemoryUsage - currentProcess.PagedMemorySize64));
                sb.Append("Pageable system memory:    ").Append(FormatNumber(currentProcess.PagedSystemMemorySize64)).AppendLine(FormatNumber(pagedSystemMemory - currentProcess.PagedSystemMemorySize64));
                sb.Append("Private memory allocated:  ").Append(FormatNumber(currentProcess.PrivateMemorySize64)).AppendLine(FormatNumber(privateMemory - currentProcess.PrivateMemorySize64));
                sb.Append("Virtual memory allocated:  ").Append(FormatNumber(currentProcess.VirtualMemorySize64)).AppendLine(FormatNumber(virtualMemoryUsage - currentProcess.VirtualMemorySize64));

                sb.AppendLine("-");

                currentProcess.Dispose();
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // The whole exception, stack trace included, is returned as the report text.
                return ex.ToString();
            }
        }

        /// <summary>
        /// Gets performance data.
        /// </summary>
        /// <param name="minimal">if <see langword="true"/> only vital data are filled in.</param>
        /// <returns><see langword="string"/>.</returns>
        [DebuggerStepThrough]
        public static string GetPerformanceData(bool minimal)
        {
            StringBuilder sb = new StringBuilder(600);
            try
            {
                Process cp1 = Process.GetCurrentProcess();

                // minimal yields a single line with the private bytes, which
                // WriteElapsedTimeToDefaultLogFile appends after each timing entry.
                if (minimal == true)
                {
                    sb.AppendLine("Private memory allocated: " + FormatNumber(cp1.PrivateMemorySize64));
                }
                else
                {
                    sb.AppendLine(">>>Performance Data: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff"));

                    string clrMemoryUsage = "?";
                    // The counter is created at most once. After a failure the flag is set, the
                    // failure message appears in that one report, and later calls skip the attempt
                    // and print "?".
                    if ((pc == null) && (!ignoreCategoryNetClrMemory))
                    {
                        try
                        {
                            // The arguments are category, counter name, an instance named after
                            // the process, and readOnly set to true.
                            pc = new PerformanceCounter(".NET CLR Memory", "# bytes in all heaps", cp1.ProcessName, true);
                        }
                        catch (Exception ex)
                        {
                            ignoreCategoryNetClrMemory = true;
                            clrMemoryUsage = ex.Message;
                        }
                    }

                    if (!ignoreCategoryNetClrMemory)
                    {
                        // Reached only when the counter exists. NextValue returns a float, printed
                        // without group separators and left-padded to 15 like the other columns.
                        clrMemoryUsage = pc.NextValue().ToString().PadLeft(15);
                    }

                    sb.Append("Physical memory usage:     ").AppendLine(FormatNumber(cp1.WorkingSet64));
                    sb.Append("Peak physical memory usage:").AppendLine(FormatNumber(cp1.PeakWorkingSet64));
                    sb.Append("Peak paged memory usage:   ").AppendLine(FormatNumber(cp1.PeakPagedMemorySize64));
                    sb.Append("Peak virtual memory usage: ").AppendLine(FormatNumber(cp1.PeakVirtualMemorySize64));
                    sb.Append("Nonpaged system memory:    ").AppendLine(FormatNumber(cp1.NonpagedSystemMemorySize64));
                    sb.Append("Paged memory allocated:    ").AppendLine(FormatNumber(cp1.PagedMemorySize64));
                    sb.Append("Pageable system memory:    ").AppendLine(FormatNumber(cp1.PagedSystemMemorySize64));
                    sb.Append("Private memory allocated:  ").AppendLine(FormatNumber(cp1.PrivateMemorySize64));
                    sb.Append("Virtual memory allocated:  ").AppendLine(FormatNumber(cp1.VirtualMemorySize64));
                    sb.Append("# Bytes in all heaps:      ").AppendLine(clrMemoryUsage);
                    // false makes GetTotalMemory report the current managed heap size without
                    // forcing a collection first.
                    sb.Append("GC.GetTotalMemory:         ").AppendLine(FormatNumber(System.GC.GetTotalMemory(false)));
                }

                cp1.Dispose();
            }
            catch (Exception ex)
            {
                // Lines appended before the failure stay in the result, followed by this message.
                sb.AppendLine(string.Format("WritePerformanceData: {0}", ex.Message));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the operating system unique thread Id.
        /// Do not confuse with the ManagedThreadId.
        /// </summary>
        /// <returns>
        /// unique thread id.
        /// </returns>
        [DebuggerStepThrough]
        internal static int GetCurrentThreadId()
        {
            // The native id is what Process.Threads reports and what Logger's thread-name table is
            // keyed and cleaned by, so a managed thread id would not match those entries.
            return PlatformInvoke.GetCurrentThreadId();
        }

        /// <summary>
        /// gets the process session id.
        /// </summary>
        /// <returns>string with pid</returns>
        internal static string GetSessionId()
        {
            // The using block disposes the Process after the session id is read, and the id is
            // returned as a decimal string.
            using (Process process = Process.GetCurrentProcess())
            {
                return process.SessionId.ToString();
            }
        }

        /// <summary>
        /// calls QueryPerformanceCounter in KERNEL32.
        /// </summary>
        /// <returns>current value of the clock on success.</returns>
        [DebuggerStepThrough]
        internal static long QueryPerformanceCounter()
        {
            long x;
            // Counts mean something only relative to QueryPerformanceFrequency: (b - a) /
            // frequency gives seconds. For example, 3,000,000 counts at 10,000,000 per second is
            // 0.3 s.
            PlatformInvoke.QueryPerformanceCounter(out x);
            return x;
        }

        /// <summary>
        /// calls QueryPerformanceFrequency in KERNEL32.
        /// </summary>
        /// <returns>frequency of the clock on success.</returns>
        [DebuggerStepThrough]
        internal static long QueryPerformanceFrequency()
        {
            long x;
            // The frequency is counts per second and is the divisor for differences of
            // QueryPerformanceCounter values.
            PlatformInvoke.QueryPerformanceFrequency(out x);
            return x;
        }

        /// <summary>
        /// Formats the long to the string with # of chars.
        /// </summary>
        /// <param name="l">A long to convert to a string.</param>
        /// <returns>#,0.</returns>
        private static string FormatNumber(long l)
        {
            try
            {
                // Grouping follows the current culture, so 1234567 becomes "1,234,567" under
                // en-US, left-padded to 15 characters. Wider numbers are not cut.
                return string.Format("{0:#,0}", l).PadLeft(15);
            }
            catch (FormatException ex)
            {
                return "?? " + ex.Message;
            }
        }

        /// <summary>
        /// SetProcessWorkingSetSize is used to free memory.
        /// </summary>
        /// <param name="process">
        /// The process whose working set will be modified.
        /// </param>
        /// <param name="minimumWorkingSetSize">
        /// The minimum size to aim for.
        /// </param>
        /// <param name="maximumWorkingSetSize">
        /// The maximum size to allow.
        /// </param>
        /// <returns>
        /// n/a.
        /// </returns>
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        private static extern int SetProcessWorkingSetSize(
            IntPtr process,
            IntPtr minimumWorkingSetSize,
            IntPtr maximumWorkingSetSize);

        /// <summary>
        /// Initializes static members of the <see cref="OsSpecific"/> class.
        /// </summary>
        static OsSpecific()
        {
            // On Windows this gives "\".
            directorySeparatorString = Path.DirectorySeparatorChar.ToString();
        }
    }
}
