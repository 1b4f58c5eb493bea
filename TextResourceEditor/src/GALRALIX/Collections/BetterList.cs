/*
 * A List whose First and Last properties return the end items, or the type's default value when
 * the list is empty.
 */
using System.Collections.Generic;

namespace GALRALIX.Collections
{
	class BetterList<T> : List<T>
	{
		public T First
			{
			get {
				if (Count <= 0)
					return default(T);
				return this[0];
				}
			}
		public T Last
			{
			get {
				if (Count <= 0)
					return default(T);
				return this[Count-1];
				}
			}

		public BetterList()
			: base ()
			{
			}

		public BetterList(int capacity)
			: base (capacity)
			{
			}

		public BetterList(IEnumerable<T> collection)
			: base (collection)
			{
			}
		}
	}
