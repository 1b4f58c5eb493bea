/*
 * Reads a stream into a list of TObject items.
 */
using System.IO;

namespace GALRALIX.X3E.TObjects
{
    internal interface ITFileLoader
    {
        TObjectList<TObject> Load(Stream stream);
    }
}
