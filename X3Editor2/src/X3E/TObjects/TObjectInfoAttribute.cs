using System;

namespace GALRALIX.X3E.TObjects
{
    /// <summary>
    /// Names the kind of T-object a class stands for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class TObjectInfoAttribute : Attribute
    {
        public string name { get; private set; }

        public TObjectInfoAttribute(string name)
        {
            this.name = name;
        }
    }
}
