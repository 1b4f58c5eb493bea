/*
 * Lets JobView serve as its own property resolver with identity behaviour: values pass through
 * unchanged in both directions, no choice list is offered, and no list index can be mapped to or
 * from a value.
 */
using System.Collections.Generic;
using GALRALIX.X3E.ObjectProperties;

namespace GALRALIX.X3E.JobEditor
{
	// The job properties are plain values: none is shown as a list or translated.
	partial class JobView
	{
		IList<string> IPropertyResolver.GetPossibleValues( ObjectProperty prop )
		{
			return null;
		}

		object IPropertyResolver.ConvertValueToFriendly( ObjectProperty prop, string value )
		{
			return value;
		}

		object IPropertyResolver.ConvertFriendlyToValue( ObjectProperty prop, string value )
		{
			return value;
		}

		/// <summary>
		/// Returning false leaves index as the caller passed it.
		/// </summary>
		bool IPropertyResolver.ConvertValueToListIndex( ObjectProperty prop, object value, ref int index )
		{
			return false;
		}

		object IPropertyResolver.ConvertListIndexToValue( ObjectProperty prop, int index )
		{
			return null;
		}
	}
}
