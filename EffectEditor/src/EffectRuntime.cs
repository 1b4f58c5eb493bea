/*
 * Holds the UI callback used to fetch object groups and a list of objects that carries fixed
 * flags. ObjectList.Create copies any sequence into a new list in enumeration order. The flags are
 * set once by the constructor and can't be changed afterwards, because the setter is private.
 */
using System;
using System.Collections.Generic;

namespace GALRALIX.X3E.EffectEditor
{
    internal class UiInfo
    {
        public GetObjectGroupHandler getObjectGroupCallback;
    }

    class ObjectList : List<Object>
    {
        public enum Flags
        {
            none,
            autoIndex = 1
        }

        public Flags flags { get; private set; }

        public ObjectList(ObjectList.Flags flags)
        {
            this.flags = flags;
        }

        public static ObjectList Create(ObjectList.Flags flags, IEnumerable<Object> list)
        {
            ObjectList ol = new ObjectList(flags);
            foreach (Object obj in list)
                ol.Add(obj);
            return ol;
        }
    }
}
