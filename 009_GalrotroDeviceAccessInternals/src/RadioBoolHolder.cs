using System;
using System.Collections.Generic;

namespace Galrotro.DeviceAccess.Internals
{
    /// <summary>
    /// These objects are used to hold radio butten style bool values 
    /// for settings/variables with type enum/list or other item list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class RadioBoolHolder<T>
    {
        /// <summary>
        /// Only SetValue takes this lock. Reads look at the bitmap without locking.
        /// </summary>
        private object lockMe = new object();
        /// <summary>
        /// Holding the item list
        /// </summary>
        internal IList<T> list;

        /// <summary>
        /// 32 bits flags for 32 items
        /// </summary>
        private int BoolHolderBitMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadioBoolHolder{T}"/> class.
        /// </summary>
        /// <param name="list">The list.</param>
        internal RadioBoolHolder(ref IList<T> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");
            // A non-empty list starts with item 0 selected. An empty list has nothing selected, so
            // DefaultItem returns default(T).
            if (list.Count > 0)
                BoolHolderBitMap = 0x1;// starting with the fist setting set as default
            else
                BoolHolderBitMap = 0;
            this.list = list;
        }

        /// <summary>
        /// Gets the default item.
        /// </summary>
        /// <value>The default item.</value>
        internal T DefaultItem
        {
            get
            {
                
                // The bitmap is copied once so the scan works on one consistent value even if
                // SetValue runs meanwhile.
                int mask = BoolHolderBitMap;
                int tmpindex = -1;
                // Returns the lowest set bit. Because SetValue keeps exactly one bit set, that bit
                // is the selected item.
                for (int i = 0; i < list.Count; i++)
                {
                    if (((mask >> i) & 0x1) != 0)
                    {
                        tmpindex = i;
                        break;
                    }
                }
                
                if (tmpindex != -1)
                    return list[tmpindex];
                else
                    return default(T);
            }
        }

        /// <summary>
        /// Gets the value for an item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        internal bool GetValue(T item)
        {
            // An item not in the list gives index -1 from IndexOf.
            return GetValue(list.IndexOf(item));              
        }

        /// <summary>
        /// Gets the value for index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        private bool GetValue(int index)
        {                
            int flag = 0x1 << index;
            return (BoolHolderBitMap & flag)!=0;
        }

        /// <summary>
        /// Sets the value to true for an item, and turns off others.
        /// </summary>
        /// <param name="item">The item.</param>
        internal void SetValue(T item)
        {
            lock(lockMe)
            {
                SetValue(list.IndexOf(item));
            }           
        }
        /// <summary>
        /// Sets the value to true for an index, and turns off others.
        /// </summary>
        /// <param name="index">The index.</param>
        private void SetValue(int index)
        {
            if (index < 0)
                return;
            // The OR followed by the AND leaves only this bit set. Example: map 0b101 with index 1
            // becomes 0b111 after the OR, then 0b010 after the AND.
            int flag = 0x1 << index; 
            BoolHolderBitMap |= flag;
            BoolHolderBitMap &= flag; 
        }
    }
}
