/*
 * Holds generic helpers for TObject data: a three-component vector, and a List of TObject
 * subclasses that carries a version number into converted copies and looks items up by id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GALRALIX.X3E.TObjects
{
    public struct Vector3<T>
    {
        public T x, y, z;

        public Vector3(T x, T y, T z)
        {
            this.x = x; this.y = y; this.z = z;
        }
    }

    public class TObjectList<T> : List<T> where T : TObject
    {
        private int m_version;
        public int version { get { return m_version; } }

        public TObjectList() { }

        public TObjectList(int version)
        {
            m_version = version;
        }

        public TObjectList(int version, int capacity) : base(capacity)
        {
            m_version = version;
        }

        public TObjectList<TObject> ConvertToTObject()
        {
            return ConvertAll<TObject>();
        }

        /// <summary>
        /// Builds a new list with the same version and a matching capacity. Each element is cast
        /// through object, so an element that is not a TOut throws InvalidCastException.
        /// </summary>
        public TObjectList<TOut> ConvertAll<TOut>() where TOut : TObject
        {
            TObjectList<TOut> outList = new TObjectList<TOut>(version, this.Count);
            TObject t;

            foreach (T t0 in this)
            {
                t = t0;
                outList.Add((TOut)((object)t));
            }

            return outList;
        }

        // Find object in list by id
        public T Find(string id)
        {
            // Linear search that returns the first element whose id equals the argument, or null
            // when none does.
            foreach (T o in this)
            {
                if (o.id == id)
                {
                    return o;
                }
            }

            return null;
        }
    }
}
