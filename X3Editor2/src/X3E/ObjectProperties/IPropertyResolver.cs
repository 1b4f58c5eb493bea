/*
 * Lets an object property translate between stored values, friendly text and list indexes, list
 * its possible values, and check a value before it is set.
 */
using System.Collections.Generic;

namespace GALRALIX.X3E.ObjectProperties
{
    public interface IPropertyResolver
    {
        IList<string> GetPossibleValues(ObjectProperty prop);
        object ConvertValueToFriendly(ObjectProperty prop, string value);
        object ConvertFriendlyToValue(ObjectProperty prop, string value);
        bool ConvertValueToListIndex(ObjectProperty prop, object value, ref int index);
        object ConvertListIndexToValue(ObjectProperty prop, int index);
        void CheckValue(ObjectProperty property, object value);
    }
}
