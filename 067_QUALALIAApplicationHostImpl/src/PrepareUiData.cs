/*
 * Gathers connection details for display: the bearer type, its display string, the network name,
 * the radio service and the Windows auto-connect flag. The constructor builds the name of a nested
 * class from the connection type, creates it by reflection, and lets its SetProperties fill that
 * instance's fields. The public properties then read those fields from the inner instance, not
 * from the outer object.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class PrepareUiData
    {
        #region Data2Prompt classes

        /// <summary>
        /// LAN: the network comes from the LAN service, or is empty when there is none; no radio
        /// service is kept.
        /// </summary>
        class Data2PromptLan : PrepareUiData
        {
            protected override void SetProperties( IConnection connection, IServiceManager serviceManager )
            {
                IService service = serviceManager[ RankModuleType.LAN ];
                network = service != null ? service.Network : string.Empty;
                this.service = null;
                typeOfBearer = RankModuleType.LAN;
                bearerString = new RankModuleTypeDisplayNameConverter().Convert( typeOfBearer );
            }
        }

        class Data2PromptWlan : PrepareUiData
        {
            protected override void SetProperties( IConnection connection, IServiceManager serviceManager )
            {
                // Without a WLAN profile the bearer type keeps its default value and the display
                // string stays null.
                IWlanConnectionProfile profile = connection.Profile as IWlanConnectionProfile;
                if ( profile != null )
                {
                    if ( profile.Preferred )
                    {
                        typeOfBearer = RankModuleType.WLAN;
                    }
                    else
                    {
                        typeOfBearer = RankModuleType.GALROTRO_HOTSPOT_WLAN;
                    }

                    // Only the AutoConnect profile mode counts as Windows connecting
                    // automatically.
                    winConnectAutomatically = profile.ProfileMode == L2WlanConnectionProfileMode.AutoConnect;
                    bearerString = new RankModuleTypeDisplayNameConverter().Convert( typeOfBearer );
                }

                // The lookup uses the chosen bearer type; the as cast gives null for any service
                // that is not a RadioService.
                service = serviceManager[ typeOfBearer ] as RadioService;
                SetNetwork( connection );
            }
        }

        class Data2PromptWwan : PrepareUiData
        {
            protected override void SetProperties( IConnection connection, IServiceManager serviceManager )
            {
                if ( connection.Profile is IWwanConnectionProfile )
                {
                    // NonFlex accounts map to NONFLEX_WWAN, all other accounts to WWAN.
                    if ( ( (IWwanConnectionProfile)( connection.Profile ) ).Preference.Account == AccountType.NonFlex )
                    {
                        typeOfBearer = RankModuleType.NONFLEX_WWAN;
                    }
                    else
                    {
                        typeOfBearer = RankModuleType.WWAN;
                    }

                    bearerString = new RankModuleTypeDisplayNameConverter().Convert( typeOfBearer );
                }

                service = serviceManager[ typeOfBearer ] as RadioService;
                SetNetwork( connection );
            }
        }

        #endregion

        /// <summary>
        /// Points to the inner instance made by the constructor. On inner instances it stays null,
        /// so their public properties must not be read.
        /// </summary>
        protected PrepareUiData data2Prompt;

        protected RadioService service;
        protected string bearerString;
        protected string network;
        protected RankModuleType typeOfBearer;
        protected bool winConnectAutomatically;

        public virtual RadioService Service
        {
            get
            {
                return data2Prompt.service;
            }
        }

        public virtual string BearerString
        {
            get
            {
                return data2Prompt.bearerString;
            }
        }

        public virtual string Network
        {
            get
            {
                return data2Prompt.network;
            }
        }

        public virtual RankModuleType TypeOfBearer
        {
            get
            {
                return data2Prompt.typeOfBearer;
            }
        }

        public virtual bool WinConnectAutomatically
        {
            get
            {
                return data2Prompt.winConnectAutomatically;
            }
        }

        internal PrepareUiData( IConnection connection, IServiceManager serviceManager )
        {
            if ( null == serviceManager )
            {
                throw new ArgumentNullException( "serviceManager" );
            }

            data2Prompt = this;

            // Example: a connection type whose name is Wwan gives
            // Namespace.PrepareUiData+Data2PromptWwan, the plus sign being how Type.GetType names
            // a nested class. If no nested class matches, GetType returns null and CreateInstance
            // throws.
            string typeName = GetType().Namespace + ".PrepareUiData+Data2Prompt" + connection.Type.ToString();
            // CreateInstance uses the nested classes' implicit parameterless constructors, which
            // chain to the protected base constructor.
            data2Prompt = (PrepareUiData)Activator.CreateInstance( Type.GetType( typeName ) );
            data2Prompt.SetProperties( connection, serviceManager );
        }

        protected PrepareUiData()
        {
        }

        /// <summary>
        /// Base defaults; the nested classes override this without calling it, so these values
        /// apply to none of them.
        /// </summary>
        protected virtual void SetProperties( IConnection connection, IServiceManager serviceManager )
        {
            bearerString = string.Empty;
            network = string.Empty;
            service = null;
            typeOfBearer = RankModuleType.UNKNOWN;
        }

        /// <summary>
        /// Uses the connection name when the connection is valid and named, otherwise the radio
        /// service's network. With neither, network keeps its earlier value, which is null for the
        /// WLAN and WWAN classes.
        /// </summary>
        protected virtual void SetNetwork( IConnection connection )
        {
            if ( connection == null )
            {
                return;
            }

            if ( ( connection.IsValidObject == false ) || ( string.IsNullOrEmpty( connection.Name ) ) )
            {
                if ( service != null )
                {
                    network = service.Network;
                }
            }
            else
            {
                network = connection.Name;
            }
        }
    }
}
