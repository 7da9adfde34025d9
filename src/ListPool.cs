/*
 * Recycles List<T> instances through one static stack per T, with every access taken under a lock
 * on that stack. Get pops a list or allocates a new one, and Put clears a list before pushing it
 * back. The ref overloads null the caller's variable so a returned list is not used again.
 */
using System.Collections.Generic;
public class ListPool<T>
{

	static Stack<List<T>> pool = new Stack<List<T>>();

	public static List<T> Get()
	{	
		lock (pool)
		{
			if (pool.Count > 0) 
			{
				return pool.Pop();
			}
		}
		return new List<T>();
	}

	public static List<T> Get(List<T> copyFrom)
	{	
		lock (pool)
		{
			if (pool.Count > 0) 
			{
				// A pooled list was cleared in Put, so AddRange leaves it an exact copy of
				// copyFrom.
				var list = pool.Pop();
				list.AddRange(copyFrom);
				return list;
			}
		}

		return new List<T>(copyFrom);
	}
	
	public static void ReplaceCopy(ref List<T> variable, List<T> copyFrom)
	{
		Put(ref variable);
		variable = Get(copyFrom);
	}
	
	public static void Replace(ref List<T> variable)
	{
		Put(ref variable);
		variable = Get();
	}

	public static void Put(ref List<T> list)
	{
		Put(list);
		list = null;
	}

	public static void Put(List<List<T>> listOfLists)
	{
		foreach (var item in listOfLists) {
			Put (item);
		}
		// The outer list is emptied so it no longer refers to lists now owned by the pool.
		listOfLists.Clear();
	}

	public static void Put(List<T> list)
	{
		lock (pool)
		{
			if(list == null)
				return;
			list.Clear ();
			pool.SyncPush(list);
		}
	}
}
