using System;
using System.Collections.Generic;

namespace DrareNo
{
	/// <summary>
	/// This class implements a List with no duplicates
	/// </summary>
	/// <typeparam name="T">Type of content</typeparam>
	public class Set<T> : List<T>
	{
		/// <summary>
		/// Add only if it is not already there
		/// </summary>
		/// <param name="item">Item to add</param>
		public new void Add(T item)
		{
			// Contains is a linear search, so each Add costs O(n) and AddRange O(n·m).
			if(!base.Contains(item))
			{
				base.Add(item);
			}
		}
		/// <summary>
		/// Add a lot of items at once
		/// </summary>
		/// <param name="collection">Collection to add</param>
		public new void AddRange(IEnumerable<T> collection)
		{
			// Duplicates inside the collection itself are also dropped, keeping the first
			// occurrence.
			foreach(T item in collection)
			{
				Add(item);
			}
		}
	}
}
