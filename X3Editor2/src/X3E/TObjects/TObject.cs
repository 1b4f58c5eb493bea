/*
 * Holds the fields shared by the record types of a T-file, which TObjectLoader fills and
 * TObjectWriter writes in one fixed order; subclasses add their own fields, and the version is
 * fixed at construction.
 */
using System;
using GALRALIX.X2Core.StringResources;

namespace GALRALIX.X3E.TObjects
{
    public class TObject : ICloneable
    {
        private int m_version;
        public int index;
        public string bodyFile;
        public int pictureID;
        public Vector3<float> rotation;
        public string subtype;
        public GALRALIX.X2Core.StringResources.String name;
        public int volume;
        public int relativeValue;
        public int priceModifier1;
        public int priceModifier2;
        public WareSize size;
        public int relativeValuePlayer;
        public int minimumNotoriety;
        public int videoID;
        public int skinIndex;
        public string id { get; set; }

        public int version
        {
            get
            {
                return m_version;
            }
        }

        /// <summary>
        /// Falls back to id when the name string is not valid.
        /// </summary>
        public string safeName
        {
            get
            {
                return name.isValid ? name.text : id;
            }
        }

        public TObject(int version)
        {
            m_version = version;
            name = GALRALIX.X2Core.StringResources.String.Empty;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so reference-typed fields are shared with the
        /// copy.
        /// </summary>
        public virtual TObject Clone()
        {
            return (TObject)MemberwiseClone();
        }
    }
}
