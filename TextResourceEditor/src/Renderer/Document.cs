/*
 * Element tagged "#document", with no behavior of its own beyond that name.
 */
namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	internal class Document : Element
	{
		public Document() : base("#document")
		{
		}
	}
}
