using System;
using System.Collections;

namespace Galrotro.Common
{
		/// <summary>
		/// Process-wide static store shared by every caller; keys are never overwritten, so a
		/// duplicate key throws instead of replacing the entry.
		/// </summary>
		[System.Runtime.InteropServices.ComVisible(false)] 
		public sealed class Cache
		{
				private Cache() {}

				// holds the currently marshalled objects
				private static  Hashtable cache = new Hashtable();

				// serialises writers to the cache
				private static readonly object writeLock = new object();

				/// <summary>
				/// Adds a BusinessObject to the Cache
				/// </summary>
				/// <param name="key">some BusinessObjectId</param>
				/// <param name="bo">a BusinessObject</param>
				public static void Add(object key, object bo)
				{
						// key may be not null
						if (key == null)
								throw new ArgumentNullException("key");

						// bo may be not null
						if (bo == null)
								throw new ArgumentNullException("bo");

						lock (writeLock)
						{
								// try to add bo
								if ( cache.ContainsKey(key) )
										throw new ArgumentOutOfRangeException("key: " + key.ToString() + " already exists");

								// Hashtable allows concurrent readers with a single writer only; this
								// method holds a lock so that only one adding thread writes at a time.
								cache.Add(key, bo);
						}
				}

				/// <summary>
				/// Retrieves a BusinessObject from the Cache.
				/// </summary>
				/// <param name="key">some BusinessObjectId</param>
				/// <returns>null if not found</returns>
				public static object Get(object key)
				{
						// key may be not null
						if (key == null)
								throw new ArgumentNullException("key");

						// return bo
						if (  cache.ContainsKey(key) == false )
								return null;
						
						// A key that is missing gives null, and a key that maps to a stored object
						// gives that object; values can never be null because Add rejects them.
						return cache[key]; 
				}
	
				/// <summary>
				/// Clears the Cache.
				/// </summary>
				public static void Reset()
				{
						// Swaps in a new table rather than clearing, so a caller still holding the
						// old reference keeps its entries.
						cache = new Hashtable();
				}
		}
}
