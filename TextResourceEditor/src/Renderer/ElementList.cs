/*
 * Child list of an element: Add sets each added child's parent to the owner, and Clear disposes
 * every child before emptying the list.
 */
using GALRALIX.Collections;


namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	internal class ElementList : BetterList<Element>
	{
		private Element m_owner = null;

		public ElementList(Element owner)
		{
			m_owner = owner;
		}

		public Element Add(Element e)
		{
			base.Add(e);
			e.parent = m_owner;

			return e;
		}


		public void Clear()
		{
			// Dispose of children
			foreach (Element element in this)
			{
				element.Dispose();
			}

			base.Clear();
		}
	}
}
