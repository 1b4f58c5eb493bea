/*
 * Element whose tag name is always the fixed string "br".
 */
namespace GALRALIX.X3E.TextResourceEditor.Renderer
{
	internal class Break : Element
	{
		public Break() : base("br")
		{
		}
	}
}
