// Stand-in for GALRENO.UniformAppServices (the maker's library, not available): StaticCache.
using System.Collections;

namespace GALRENO.UniformAppServices
{
	/// <summary>
	/// A thread-safe object store. Each instance has its own store; callers keep their instances in
	/// static fields, which is what shares them across the process.
	/// </summary>
	public class StaticCache
	{
		private readonly Hashtable mHashtable = Hashtable.Synchronized(new Hashtable());

		public Hashtable Hashtable { get { return mHashtable; } }

		/// <summary>The object cached under key, or null when there is none.</summary>
		public object GetCachedObject(object key)
		{
			return mHashtable[key];
		}

		/// <summary>Caches obj under key, replacing what was cached under it before.</summary>
		public void AddObjectToCache(object key, object obj)
		{
			mHashtable[key] = obj;
		}

		public void RemoveObjectFromCache(object key)
		{
			mHashtable.Remove(key);
		}
	}
}
