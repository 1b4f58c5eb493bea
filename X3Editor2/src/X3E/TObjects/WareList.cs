using System.IO;
using System.Collections.Generic;

using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    /// <summary>
    /// Represents a ware list in base database.
    /// </summary>
    public class WareList : List<string>
    {
        /// <summary>
        /// Creates an empty instance of WareList.
        /// </summary>
        public WareList()
            : base()
        { }

        /// <summary>
        /// Creates an empty instance of WareList.
        /// </summary>
        /// <param name="capacity">Initial capacity.</param>
        public WareList(int capacity)
            : base(capacity)
        { }
    }

    /// <summary>
    /// Loads ware lists and provides list of WareList objects.
    /// </summary>
    public class WareListLoader : TextLoader
    {
        #region Public

        /// <summary>
        /// Loads ware lists from a stream.
        /// </summary>
        /// <param name="stream">Source stream.</param>
        /// <returns>List of WareList objects.</returns>
        public static List<WareList> Load(Stream stream)
        {
            WareListLoader loader = new WareListLoader();
            return loader.InternalLoad(stream);
        }

        #endregion

        #region Loader

        List<WareList> InternalLoad(Stream stream)
        {
            // A new tokenizer is made per load and disposed by the using block even when loading
            // throws.
            this.stream = new Tokenizer(Tokenizer.ParseFlags.defaultTFile);
            using (this.stream)
            {
                this.stream.Open(stream);
                return InternalLoad();
            }
        }

        List<WareList> InternalLoad()
        {
            List<WareList> res = new List<WareList>();
            int count;

            //  Load record count
            LoadIntVal("record count");


            // Lists are read until end of input. Each list is a count followed by that many ware
            // names.
            while (!eof)
            {
                count = LoadIntVal("count");

                // A count of 0 adds an empty list, and a negative count makes the List constructor
                // throw.
                WareList l = new WareList(count);
                res.Add(l);

                // Runs exactly count times; a count of 3 reads three names.
                while (count-- > 0)
                    l.Add(LoadVal("ware name"));
            }


            return res;
        }

        #endregion

    }
}
