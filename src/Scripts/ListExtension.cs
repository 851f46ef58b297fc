/*
 * Adds a stack-style Pop to List<T>: removes and returns the last element, or default(T) when null
 * or empty.
 */
using System.Collections.Generic;


namespace ListExt
{
	public static class ListExtension
	{
	    public static T Pop<T>(this List<T> list)
	    {
	        if (list == null || list.Count == 0) return default(T);

	        T result = list[list.Count - 1];
	        list.RemoveAt(list.Count - 1);
	        return result;
	    }
	}
}
