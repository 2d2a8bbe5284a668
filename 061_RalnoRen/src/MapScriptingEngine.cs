/*
 * Turns calls on its public methods into .NET events: each method raises its matching event if
 * anything is subscribed, passing its arguments on. The class is COM-visible so its methods can be
 * called through COM, and the FullTrust demand requires every caller on the stack to have full
 * trust. It holds no state beyond the event subscriptions, and handlers run synchronously on the
 * calling thread.
 */
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace RalnoRen
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [ComVisibleAttribute(true)]
    public class MapScriptingEngine
    {
        #region Member variables

        #region Events

        /// <summary>
        /// Both the interaction and click events reuse the parameterless MapMoveCompleteDelegate
        /// type.
        /// </summary>
        public event MapScriptingEngine.MapMoveCompleteDelegate OnUserInteractedWithMap;
        public event MapScriptingEngine.MapMoveCompleteDelegate OnUserClickedTheMap;
        public event MapScriptingEngine.MapLoadCompleteDelegate OnMapLoadComplete;
        public event MapScriptingEngine.ReverseLookupCompletedDelegate OnReverseLookupComplete;
        public event MapScriptingEngine.MapSearchStartedDelegate OnSearchStarted;
        /// <summary>
        /// Success, no results and failure share one delegate type; a handler tells them apart only
        /// by which event it subscribed to.
        /// </summary>
        public event MapScriptingEngine.MapSearchCompleteDelegate OnSearchComplete;
        public event MapScriptingEngine.MapSearchCompleteDelegate OnSearchCompleteNoResults;
        public event MapScriptingEngine.MapSearchCompleteDelegate OnSearchCompleteFailed;
        public event MapScriptingEngine.LocalSearchDelegate OnDoLocalSearch;
        public event MapScriptingEngine.FlipRefreshStateDelegate OnFlipRefreshState;
        public event MapScriptingEngine.GpsStateChangeDelegate OnGpsEnable;
        public event MapScriptingEngine.GpsStateChangeDelegate OnGpsDisable;
        public event MapScriptingEngine.LayerStateChangeDelegate OnLayerToggled;
        public event MapScriptingEngine.LogMessageDelegate OnLog;

        #endregion

        #endregion

        #region Delegates
        public delegate void MapLoadCompleteDelegate();
        public delegate void MapMoveCompleteDelegate();
        public delegate void MapSearchStartedDelegate();
        public delegate void MapSearchCompleteDelegate();
        public delegate void ReverseLookupCompletedDelegate(string placeName);
        public delegate void InteractionWithNavbarDelegate();
        public delegate void LocalSearchDelegate(string query, string latitude, string longitude);
        public delegate void FlipRefreshStateDelegate();
        public delegate void GpsStateChangeDelegate();
        public delegate void LayerStateChangeDelegate(string categoryId, bool value);
        public delegate void LogMessageDelegate(string message);
        #endregion

        #region Public methods

        /// <summary>
        /// Like every method below, it checks for subscribers first, since raising an event with
        /// none attached would throw NullReferenceException.
        /// </summary>
        public void MapLoaded()
        {
            if (OnMapLoadComplete != null)
            {
                OnMapLoadComplete();
            }
        }

        public void UserInteractedWithMap()            
        {
            if (OnUserInteractedWithMap != null)
            {
                OnUserInteractedWithMap();
            }
        }

        /// <summary>
        /// Passes the place name through unchanged, null included.
        /// </summary>
        public void ReverseLookupComplete(string placeName)        
        {
            if (OnReverseLookupComplete != null)
            {
                OnReverseLookupComplete(placeName);
            }
        }

        public void SearchStarted()
        {
            if (OnSearchStarted != null)
            {
                OnSearchStarted();
            }
        }

        public void SearchComplete()        
        {
            if (OnSearchComplete != null)
            {
                OnSearchComplete();
            }
        }

        public void SearchCompleteNoResults()        
        {
            if (OnSearchCompleteNoResults != null)
            {
                OnSearchCompleteNoResults();
            }
        }

        public void SearchFailed()
        {
            if (OnSearchCompleteFailed != null)
            {
                OnSearchCompleteFailed();
            }
        }

        public void UserClickedTheMap()
        {
            if (OnUserClickedTheMap != null)
            {
                OnUserClickedTheMap();
            }
        }

        /// <summary>
        /// Arguments arrive longitude before latitude but reach handlers latitude first, matching
        /// LocalSearchDelegate; a caller that passes them in delegate order has them swapped.
        /// </summary>
        public void DoLocalSearch(string query, string longitude, string latitude)
        {
            if (OnDoLocalSearch != null)
            {
                OnDoLocalSearch(query, latitude, longitude);
            }
        }

        public void DoFlipRefreshState()
        {
            if (OnFlipRefreshState != null)
            {
                OnFlipRefreshState();
            }
        }

        public void GpsEnable()
        {
            if (OnGpsEnable != null)
            {
                OnGpsEnable();
            }
        }

        public void GpsDisable()
        {
            if (OnGpsDisable != null)
            {
                OnGpsDisable();
            }
        }

        /// <summary>
        /// Forwards the category id and its new visibility unchanged.
        /// </summary>
        public void LayerToggled(string categoryId, bool isVisibile)
        {
            if (OnLayerToggled != null)
                OnLayerToggled(categoryId, isVisibile);
        }

        /// <summary>
        /// Forwards the message unchanged; with no subscriber it is dropped.
        /// </summary>
        public void Log(string message)
        {
            if (OnLog != null)
            {
                OnLog(message);
            }
        }

        #endregion
    }
}
