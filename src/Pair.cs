/*
 * Serializable holder of two values of one type, defaulted when unset.
 */
using System;

[Serializable]
public class Pair<T>
{
	public T one;
	public T two;
	
	public Pair(T one, T two)
	{
		this.one = one;
		this.two = two;
	}
	
	public Pair()
	{
		this.one = default(T);
		this.two = default(T);
	}
}
