/*
 * Hands out the feature APIs by key. The positioning and mobile getters pass the key on to
 * Location and Mobile, which do their own key checks; the others return null here. The shared
 * VMCAPI field is set only by the constructor, so the QualaliaApi property and both Log methods
 * depend on an instance of this class having been created first. The file also holds the internal
 * DbError and CarrierDataAction enums.
 */
using System;
using QUALALIA;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi
{
    public class MisaliaApi
    {
        /// <summary>
        /// Static, yet assigned by the instance constructor: every new MisaliaApi replaces the one
        /// shared VMCAPI.
        /// </summary>
        private static VMCAPI qualaliaApi = null;
        // Constructor

        public MisaliaApi()
        {
            qualaliaApi = new VMCAPI();
        }
        
        // Public API

        public static IAlwaysBestConnected GetAbcApi(string key)
        {
            // Goes through the QualaliaApi property, so this throws when no MisaliaApi instance
            // was constructed.
            QualaliaApi.ReadSmsData();
            QualaliaApi.ICS.GetMisaliaApi(MisaliaApiType.AlwaysBestConnection, key, false);
            return null;
        }

        public static ILocation GetPositioningApi(string key)
        {
            return Location.GetPositioningApi(key);
        }

        public static IMobile GetalvoZoApi(string key)
        {
            return Mobile.GetApi(key);
        }

        public static ISmsManager GetSmsApi(string key)
        {
            return null;
        }

        public static IContactManager GetContactApi(string key)
        {
            return null;
        }

        public static IMisaliaUI GetMisaliaUIApi(string key)
        {
            return null;
        }
 
        internal static VMCAPI QualaliaApi       
        { 
            get
            {
                // Throws instead of returning null, so callers fail here with this message rather
                // than with a NullReferenceException later.
                if (qualaliaApi == null)
                    throw new Exception("Positioning was not successful started.");

                return qualaliaApi; 
            } 
        }

        public static void Log(string msg)
        {
            // With no constructed instance, the message is dropped without any error.
            if (qualaliaApi != null)
            {
                qualaliaApi.WriteServerLog("TODO: " + msg);


            }
        }

        public static void Log(string msg, params object[] args)
        {
            try
            {
                // string.Format throws FormatException when a placeholder such as {1} has no
                // matching argument. The catch logs the raw template with a marker instead, so a
                // bad format string never reaches the caller.
                Log(string.Format(msg, args));
            }
            catch
            {
                Log("* invalid format *:" + msg);
            }
 
        }

    }

    #region enums
    enum DbError
    {
        NO_ERROR = 0,
        MISSING_PARAM = 1,
        INVALID_PARAM = 2,
        INVALID_SIG = 3,
        NO_DATA = 4,
        INTERNAL_SERVER_ERROR = 5,
        INVALID_DATA = 6,

        // Name CellThread uses
        OK = NO_ERROR,
    }
    enum CarrierDataAction
    {
        Init,
        Evaluate,
        NoPosition,
        NoChange
    }
    #endregion
}
