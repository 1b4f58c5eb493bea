/*
 * Declares a predicate contract whose Filter method reports whether a value passes.
 */
namespace GALRALIX.Data
{
	public interface IFilter
	{
		bool Filter(object value);
	}

}
