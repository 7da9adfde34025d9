/*
 * Caches the getter's result and reuses it until it is more than maxCacheAge seconds of Unity game
 * time old. The next Get after that fetches it again.
 */
using UnityEngine;
using System;

public class CachedVariable<T>
{
    private T cachedValue;
    private float cacheTime;
    private float maxCacheAge;

    private Func<T> getter;

    public CachedVariable(float maxCacheAge, Func<T> getter)
    {
        this.maxCacheAge = maxCacheAge;
        this.getter = getter;
    }

    public T Get()
    {
        // A cacheTime of zero counts as never fetched. A call made while Time.time is still 0
        // therefore refetches every time.
        if(cacheTime == 0 || cacheTime < Time.time - maxCacheAge)
        {
            cachedValue = getter();
            cacheTime = Time.time;
        }

        return cachedValue;
    }
}
