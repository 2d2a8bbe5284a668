// Stand-in for Infragistics' Infragistics.Win.AppearancesCollection and AppearancesManager, written from the
// callers: the named appearances a control keeps and serializes with its settings.
using System;
using System.Collections.Generic;

namespace Infragistics.Win
{
    [Serializable]
    public class AppearancesCollection : List<Appearance>
    {
        public Appearance this[string key] { get { return Find(a => a.Key == key); } }

        public Appearance Add(string key)
        {
            var appearance = new Appearance(key);
            Add(appearance);
            return appearance;
        }
    }

    /// <summary>Holds the appearances shared by a control's elements.</summary>
    [Serializable]
    public class AppearancesManager
    {
        public AppearancesManager() { Appearances = new AppearancesCollection(); }

        public AppearancesCollection Appearances { get; private set; }
    }
}
