/*
 * Keeps a set of triangles over vertices of type T. Each triangle is a pooled Triangle whose
 * vertices are sorted by hash code, so the same three vertices match in any order. Add, AddUnique,
 * Remove and Exists build a key through ObjectPool<Triangle>, and Remove, Exists and Clear wipe
 * keys before pooling them. Triangulate writes every stored triangle into a flat vertex list,
 * using the caller's orientation test to fix the winding.
 */
using System;
using System.Collections.Generic;

public class Triangles<T>
{
	public Triangles()
	{
	}
	
	HashSet<Triangle> triangles = new HashSet<Triangle>();
	
	Triangle tester;
	
	bool existsResult;
	
	// -------------------------------------------
	
	void PoolTriangle(Triangle t)
	{
		t.Clear();
		ObjectPool<Triangle>.Put(t);
	}
	
	public void Add(T v1, T v2, T v3)
	{
		triangles.Add(ObjectPool<Triangle>.Get().Define(v1, v2, v3));
	}
	
	public bool AddUnique(T v1, T v2, T v3)
	{
		var t = ObjectPool<Triangle>.Get().Define(v1, v2, v3);
		
		if(!triangles.Contains(t))
		{
			triangles.Add(t);
			return true;
		}

		return false;
	}
	
	public bool Remove(T v1, T v2, T v3)
	{
		var t = ObjectPool<Triangle>.Get().Define(v1, v2, v3);
		var result = triangles.Remove(t);
		PoolTriangle(t);
		return result;
	}
	
	public void Triangulate(List<T> triangles, Func<T, T, T, bool> isCounterClockwise)
	{
		foreach(var t in this.triangles)
		{
			// A clockwise triple is emitted as v2, v1, v3, which reverses its winding.
			if(isCounterClockwise(t.v1, t.v2, t.v3))
			{
				triangles.Add(t.v1);
				triangles.Add(t.v2);
				triangles.Add(t.v3);
			}
			else
			{
				triangles.Add(t.v2);
				triangles.Add(t.v1);
				triangles.Add(t.v3);
			}
		}
	}
	
	public bool Exists(T v1, T v2, T v3)
	{
		tester = ObjectPool<Triangle>.Get().Define(v1, v2, v3);
		existsResult = triangles.Contains(tester);
		PoolTriangle(tester);
		return existsResult;
	}
	
	public void Clear()
	{
		foreach(var t in triangles)
			PoolTriangle(t);

		// The set is cleared only after every triangle has gone back to the pool, so none of them
		// stays referenced twice.
		triangles.Clear();
	}

	class Triangle
	{
		static Triangle()
		{
			// Registers the filler so an empty ObjectPool<Triangle> is refilled with FILL_RATE
			// triangles at a time.
			ObjectPool<Triangle>.SetPoolFiller(FillTrianglePool);
		}

		static void FillTrianglePool(int count)
		{
			for(int i = 0; i < count; i++)
				ObjectPool<Triangle>.Put(new Triangle());
		}

		public T v1, v2, v3;
		
		// unique representation, vertices ordered by their hash codes
		public Triangle Define(T v1, T v2, T v3)
		{
			var i1 = v1.GetHashCode();
			var i2 = v2.GetHashCode();
			var i3 = v3.GetHashCode();

			// Three compare-and-swaps sort the vertices by hash. Hashes 9, 5, 2 become 2, 5, 9
			// after the first swap, and hashes 5, 2, 9 become 2, 5, 9 after the last swap.
			if(i3 < i1)
			{
				swap(ref i1, ref i3);
				swap(ref v1, ref v3);
			}

			if(i3 < i2)
			{
				swap(ref i2, ref i3);
				swap(ref v2, ref v3);
			}

			if(i2 < i1)
			{
				swap(ref i1, ref i2);
				swap(ref v1, ref v2);
			}

			this.v1 = v1;
			this.v2 = v2;
			this.v3 = v3;
			return this;
		}

		static void swap<V>(ref V a, ref V b)
		{
			V swap = a;
			a = b;
			b = swap;
		}

		public void Clear()
		{
			v1 = default(T);
			v2 = default(T);
			v3 = default(T);
		}

		public override int GetHashCode()
		{
			var h1 = v1.GetHashCode();
			var h2 = v2.GetHashCode();
			var h3 = v3.GetHashCode();
			// Weights each hash by its position. Because Define fixes the order, equal vertex sets
			// get equal hashes, and overflow wraps in the default unchecked context.
			return (h1 + (h2*13) + (h3 * 109));
		}
		
		public override bool Equals(object obj)
		{
			if(!(obj is Triangle))
				return false;

			if(obj == null)
				return false;
			
			var o = (Triangle) obj;

			return v1.Equals(o.v1) && v2.Equals(o.v2) && v3.Equals(o.v3);
		}
	}
}
