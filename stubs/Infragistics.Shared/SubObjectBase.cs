// Stand-in for Infragistics' Infragistics.Shared.SubObjectBase, written from the callers: the base of the
// small property holders that hang off a control or tool and tell their owner when a property changes.
using System;

namespace Infragistics.Shared
{
    public class SubObjectBase
    {
        /// <summary>Raised after a property of this object changed.</summary>
        public event EventHandler PropChanged;

        /// <summary>Any object the owner keeps with this one.</summary>
        public object Tag { get; set; }

        protected virtual void NotifyPropChange()
        {
            var handler = PropChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
