/*
 * Builds a new list with the source's capacity, holding each element's Clone() result cast back to
 * T, in source order.
 */
namespace GALRALIX.Data {
    using System;
    using System.Collections.Generic;

    public static class Cloner {
        public static List<T> Clone<T>(List<T> source) where T : ICloneable {
            List<T> result = new List<T>(source.Count);
            foreach( T item in source ) {
                result.Add( (T)item.Clone() );
            }
            return result;
        }
    }
}
