/*
 * Two filter keys, id and name, with implicit values 0 and 1.
 */
namespace GALRALIX.X3E.JobEditor
{
	internal enum FilterSettings
	{
		id, name
	}
}
