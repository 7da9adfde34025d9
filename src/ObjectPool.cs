using System.Collections.Generic;
using System;

public static class ObjectPool<T>
{
	/// <summary>
	/// Sets the function delegate that will fill the pool with T if its empty.
	/// 
	/// Make sure this is called when this T is used.
	/// 
	/// filler is a function that fills N amount of this type into the pool
	/// FILL_RATE defines this N, which is not constant, but context specific.
	/// 
	/// So set this function to be called Awake in T's class file
	/// ex. static Triangle() { ObjectPool<Triangle>.SetPoolFiller(FillTrianglePool); }
	/// </summary>
	/// <param name="createBunchOfObjects">Create bunch of objects.</param>
	public static void SetPoolFiller(Action<int> createBunchOfObjects)
	{
		filler = createBunchOfObjects;
	}

	private static T Create() {
		if(filler != null) {
			filler(FILL_RATE);
			lock (pool) {
				if(pool.Count > 0) return pool.Pop();
			}
		}

		return (T)Activator.CreateInstance(typeof(T));
	}

	public const int FILL_RATE = 64;

	static Stack<T> pool = new Stack<T>();

	static Action<int> filler = null;

	public static T Get()
	{	
		lock (pool) {
			if(pool.Count > 0) return pool.Pop();
		}

		return Create();
	}

	public static void Put(ref T item)
	{
		Put(item);
		item = default(T);
	}

	public static void Put(T item)
	{
		lock (pool) {
			if(item == null) return;
			
			pool.Push(item);
		}
	}

	public static void Put(ICollection<T> items, Action<T> clearDelegate)
	{
		lock (pool)
		{
			foreach (var item in items) {
				if(item == null) continue;
				clearDelegate(item);
				pool.Push(item);
			}

			items.Clear();
		}
	}
}
