using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QuickstartsdkWin32Helper
{
    /// <summary>
    /// Utilities for the helper for using Win32 API.
    /// </summary>
    public partial class Utilities
    {
        /// <summary>
        /// Gets the parent instance ID of a specified child device instance ID.
        /// </summary>
        /// <param name="childInstanceId">Child instance ID.</param>
        /// <param name="parentInstanceId">Variable to write the parent instance ID to.</param>
        /// <returns><code>true</code> if the parent instance ID is successfully retrieved, <code>false</code> otherwise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean GetParentInstanceId(String childInstanceId, out String parentInstanceId)
        {
            Boolean returnCode;

            parentInstanceId = null;

            try
            {
                Int32 childDevInst;

                // Each step runs only if the one before succeeded; parentInstanceId stays null on
                // any failure or exception.
                returnCode = Module1.bg(childInstanceId, out childDevInst);

                if(returnCode)
                {
                    Int32 parentDevInst;

                    returnCode = Module1.bf(childDevInst, out parentDevInst);

                    if(returnCode)
                    {
                        returnCode = Module1.be(parentDevInst, out parentInstanceId);
                    }
                }
            }
            catch(Exception exception)
            {
                Win32HelperLogger.Log(TraceLevel.Error, exception.ToString());
                returnCode = false;
            }

            return (returnCode);
        }

        /// <summary>
        /// Gets the child instance IDs of a specified parent device instance ID.
        /// </summary>
        /// <param name="parentInstanceId">Parent instance ID.</param>
        /// <param name="childInstanceIds">Collection to store the retrieved child instance IDs.</param>
        /// <returns><code>true</code> if the child instance IDs are successfully retrieved, <code>false</code> otherwise.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static Boolean GetChildInstanceIds(String parentInstanceId, IList<String> childInstanceIds)
        {
            Boolean returnCode;

            try
            {
                // The list is cleared first, so on failure it is left empty rather than holding
                // stale entries.
                childInstanceIds.Clear();

                Int32 parentDevInst;

                returnCode = Module1.bg(parentInstanceId, out parentDevInst);

                if(returnCode)
                {
                    Int32 childDevInst;

                    returnCode = Module1.bh(parentDevInst, out childDevInst);

                    if(returnCode)
                    {
                        Boolean repeat = true;

                        while(repeat)
                        {
                            String childInstanceIdString = null;

                            returnCode = Module1.be(childDevInst, out childInstanceIdString);

                            if(!returnCode)
                            {
                                break;
                            }

                            childInstanceIds.Add(childInstanceIdString);

                            Int32 newChildDevInst;

                            // Failure to get a next sibling ends the walk and counts as success,
                            // since it marks the last child.
                            returnCode = Module1.bi(childDevInst, out newChildDevInst);

                            if(!returnCode)
                            {
                                returnCode = true;
                                break;
                            }

                            childDevInst = newChildDevInst;
                        }

                        // A failure to read any child's ID discards the children already
                        // collected, so the result is all or nothing.
                        if(!returnCode)
                        {
                            childInstanceIds.Clear();
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                Win32HelperLogger.Log(TraceLevel.Error, exception.ToString());
                returnCode = false;
            }

            return (returnCode);
        }
    }
}
