/*
 * Adds lookup-or-insert helpers to Dictionary so callers avoid a separate ContainsKey check.
 * GetOrSet creates missing values lazily through an OnNew factory, and GetOrDefault reads without
 * changing the dictionary. AddSafely and SetGuaranteed write with an optional OnCollision merge,
 * which receives the stored value first and the new value second.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class provides functionality for Dictionary objects. Get(key, default) and Set(key, value, merge(existingValue, newValue))
/// </summary>
public static class DictionaryExtension {
    /// <summary>   
    /// This method is meant to be used for a dictionary where each key refers to a list,
    /// but if the key did not exist before this method, it will create that key with a list OnNew(). Since this provides functionality
    /// where your program does not have to always check if that key in your dictionary existed before accessing .
    /// 
    /// This function is great for dictionarys where the values are lists, but you don't need it to be for your program to run as long 
    /// the value passed into the function, can be set to null.
    /// </summary>
    /// <typeparam name="K">Key</typeparam>
    /// <typeparam name="V">Value</typeparam>
    /// <param name="key">Key in your dictionary</param>
    /// <param name="getNewValue">This is a delegate used for when a key does not exist. 
    /// Whatever is set here, will put into your dictionary when a key does not exist. Great for lists!! .</param>
    public static V GetOrSet<K, V>(this Dictionary<K, V> dict, K key, OnNew<V> getNewValue) {
        // The factory runs only when the key is missing, so a new list is allocated once per key;
        // the stored object is returned, so adding to it updates the dictionary.
        if (!dict.ContainsKey(key)) {
            dict.Add(key, getNewValue());
        }
        return dict[key];
    }

    /// <summary>
    /// This function is used for when you want to check a dictionary for its value, but don't want to check its key first.
    /// This is great for dictionarys where the values are lists, but you don't need it to be for your program to run as 
    /// long as your defaultValue is null.
    /// </summary>
    /// <param name="key">It is recommended that, default is null if you want to keep your code efficient.</param>
    public static V GetOrDefault<K, V>(this Dictionary<K, V> dict, K key, V defaultValue) {
        V value;
        // TryGetValue needs a single lookup; the default is returned but never stored.
        if (dict.TryGetValue(key, out value)) return value;
        return defaultValue;
    }

    /// <summary>
    /// This method is used for checking if a key already exists in a dictionary, if not it will add that key with a
    /// given value to the dictionary, otherwise to the onCollision method.
    /// </summary>
    public static void AddSafely<K, V>(this Dictionary<K, V> dict, K key, V value, OnCollision<V> onCollision = null) {
        if (dict.ContainsKey(key)) {
            // Without a merge the stored value is kept and the new one is dropped; with a merge
            // such as (a, b) => a + b, a stored 3 and a new 4 leave 7.
            if (onCollision == null) return;
            else dict[key] = onCollision(dict[key], value);
        } else {
            dict.Add(key, value);
        }
    }

    /// <summary>
    /// This method is used for an equivalent to the 'Dictionary[Key] = [Value;' syntax in C#. 
    /// Not meant to do anything special, but just a way to be consistent in your code. 
    /// getNewValue determines how the value should be after a key collision occurs
    /// </summary>
    public static void SetGuaranteed<K, V>(this Dictionary<K, V> dict, K key, V value, OnCollision<V> onCollision = null) {
		if(dict.ContainsKey(key)) {
			// Without a merge this behaves like the indexer, and the new value overwrites the
			// stored one.
			if(onCollision == null)
				dict[key] = value;
			else
				dict[key] = onCollision(dict[key], value);
		}else{
			dict.Add(key, value);
		}
    }

    public delegate V OnCollision<V>(V inDictionary, V newValue);
    public delegate V OnNew<V>();
}
