/*
 * Walks a tree of nested enumerables depth-first, yielding every element below the root, but not
 * the root itself, in pre-order or post-order. MoveNext pushes an element's enumerator to descend
 * and pops and disposes exhausted ones to climb back, while Current reads the top enumerator.
 */
using System.Collections;
using System.Collections.Generic;

namespace GALRALIX.Collections
{
	internal enum RecursiveEnumeratorMode
	{
		preOrder,
		postOrder
	}

	/// <summary>
	/// Enumerate an object whose elements are enumerable.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	internal class RecursiveEnumerator<T> : IEnumerator<T>, IEnumerable<T>
		where T : IEnumerable<T>
	{
		enum PostFlag
		{
			no_action,
			disposed,
			cache
		}

		/// <summary>
		/// Set after pre-order yields an element, so the next MoveNext first descends into that
		/// element's children.
		/// </summary>
		bool m_descend;
		bool empty { get { return m_stack.Count == 0; } }
		IEnumerator<T> top { get { return m_stack.Peek(); } }
		readonly Stack<IEnumerator<T>> m_stack = new Stack<IEnumerator<T>>(10);
		readonly IEnumerable<T> m_root;
		readonly RecursiveEnumeratorMode m_mode;

		public RecursiveEnumerator(IEnumerable<T> o)
		{
			m_stack.Push(o.GetEnumerator());
			m_root = o;
			m_mode = RecursiveEnumeratorMode.preOrder;
		}

		public RecursiveEnumerator(IEnumerable<T> o, RecursiveEnumeratorMode mode)
		{
			m_stack.Push(o.GetEnumerator());
			m_mode = mode;
			m_root = o;
		}

		public T Current
		{
			get { return !empty ? top.Current : default(T); }
		}

		object IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Returns itself, so every foreach over one instance shares the same stack.
			return this;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this;
		}

		public bool MoveNext()
		{
			if (empty)
				return false;
			bool moveNext = false;

			if (m_mode == RecursiveEnumeratorMode.postOrder) {
				// Descends as deep as possible, then pops the exhausted enumerator and yields the
				// parent's element, whose children are done. For example, root{A{B}} yields B,
				// then A.
				while ((moveNext = top.MoveNext()))
					m_stack.Push(Current.GetEnumerator());
				if (!empty) m_stack.Pop().Dispose();
				moveNext = !empty;
			}
			else if (m_mode == RecursiveEnumeratorMode.preOrder) {
				if (m_descend)
					m_stack.Push(Current.GetEnumerator());

				while (true) {
					if (empty)
						break;
					if (!(moveNext = top.MoveNext())) {
						m_stack.Pop().Dispose();
						m_descend = false;
					}
					else {
						m_descend = true;
						break;
					}
				}
			}

			return moveNext;
		}

		public void Reset()
		{
			Dispose();
			m_stack.Push(m_root.GetEnumerator());
		}

		public void Dispose()
		{
			while (!empty)
				m_stack.Pop().Dispose();
		}
	}
}
