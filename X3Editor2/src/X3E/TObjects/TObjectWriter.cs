/*
 * Writes a TObjectList back as T-file text: the optional initialText, then the version and record
 * count on one line, then one OnWriteObject call per record. WriteTObjectBegin and WriteTObjectEnd
 * emit the shared fields in the same order TObjectLoader reads them.
 */
using System;
using System.IO;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    public abstract class TObjectWriter<T> where T : TObject
    {
        protected GALRALIX.X2Core.Text.TextWriter writer = new GALRALIX.X2Core.Text.TextWriter();

        public string initialText;

        protected abstract void OnWriteObject(GALRALIX.X2Core.Text.TextWriter wr, T obj);

        public void Write(Stream stream, TObjectList<T> list)
        {
            // The StreamWriter wraps the caller's stream and is closed in the finally block even
            // when writing fails.
            writer.stream = new StreamWriter(stream);
            try
            {
                Write(list);
            }
            finally
            {
                writer.Close();
            }
        }

        private void Write(TObjectList<T> list)
        {
            if (!string.IsNullOrEmpty(initialText))
            {
                writer.Write(initialText, true);
                writer.WriteLine();
            }

            writer.Write(list.version);
            writer.Write(list.Count);
            writer.WriteLine();

            foreach (T o in list)
            {
                OnWriteObject(writer, o);
            }
        }

        protected void WriteSafeString(string str)
        {
            // Null or empty strings are written as "0" so the field is never blank.
            writer.Write(string.IsNullOrEmpty(str) ? "0" : str);
        }

        protected void WriteFloatOrZero(float value)
        {
            // Zero is written as the integer 0; since -0.0f equals 0.0f, negative zero is written
            // as 0 too.
            if (value == 0.0f)
            {
                writer.Write(0);
            }
            else
            {
                writer.Write(value);
            }
        }

        protected void WriteTObjectBegin(TObject o)
        {
            WriteSafeString(o.bodyFile);
            writer.Write(o.pictureID);
            WriteFloatOrZero(o.rotation.x);
            WriteFloatOrZero(o.rotation.y);
            WriteFloatOrZero(o.rotation.z);
            WriteSafeString(o.subtype);
            // Writes the name's id, not its text, matching the description number the loader
            // reads.
            writer.Write(o.name.id);
        }

        protected void WriteTObjectEnd(TObject o)
        {
            writer.Write(o.volume);
            writer.Write(o.relativeValue);
            writer.Write(o.priceModifier1);
            writer.Write(o.priceModifier2);
            writer.Write((int)o.size);
            writer.Write(o.relativeValuePlayer);
            writer.Write(o.minimumNotoriety);
            writer.Write(o.videoID);
            writer.Write(o.skinIndex);
            writer.Write(o.id);
        }
    }
}
