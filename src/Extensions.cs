/*
 * Small extension helpers for sequences, transforms and display text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class Extensions
{
    /// <summary>
    /// Lazy: the action runs for each item only as the result is enumerated, and every item is
    /// passed through.
    /// </summary>
    public static IEnumerable<T> ForEach<T>( this IEnumerable<T> enumeration, System.Action<T> action )
    {
        foreach( T item in enumeration )
        {
            action(item);
            yield return item;
        }
    }

	public static Transform FindChildByName(this Transform t, string name) 
	{
		// Depth-first search that checks t itself first and returns the first match, or null if
		// none is found.
		if (t.name == name) return t;
		for(int i = 0, c = t.childCount; i < c; i++)
		{
			var r = FindChildByName(t.GetChild(i), name);
			if (r != null) return r;
			
		}
		return null;
	}

	public static void ResetTransformation(this Transform trans)
	{
		trans.position = Vector3.zero; 
		trans.localRotation = Quaternion.identity; 
		trans.localScale = Vector3.one;
	}

    public static string SpaceBeforeCapitals(this string value)
    {
        // Inserts a space and lowercases the next letter at word and digit boundaries, so TopSpeed
        // becomes Top speed.
        string result = Regex.Replace(value, @"(?<=[a-z])(?<x>[A-Z])|(?<=.)(?<x>[A-Z])(?=[a-z])|(?<=[^0-9])(?<x>[0-9])(?=.)", me => " " + me.Value.ToLower());

        return result;
    }
}
