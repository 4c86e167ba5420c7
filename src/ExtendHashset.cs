/*
 * Adds each array element to a HashSet; a null array throws InvalidDataException.
 */
using System.Collections.Generic;

public static class ExtendHashset
{
	static public void AddRange<T> (this HashSet<T> hashSet, T[] values)
	{
		if (values == null) {
			throw new System.IO.InvalidDataException ("values[] may not be null");
		}
		foreach (var value in values) {
			// Duplicate values are ignored without error.
			hashSet.Add (value);
		}
	}
}
