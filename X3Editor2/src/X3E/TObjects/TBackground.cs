/*
 * Models a background record and reads and writes it as a run of values between the base class's
 * begin and end steps. TBackgroundsLoader fills a TBackground field by field from the tokenized
 * file, and TBackgroundsWriter emits the same fields in the same order. The two lists must stay in
 * step, or written files will not load back. The unk fields are carried through unchanged, so a
 * load followed by a save keeps their values.
 */
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E.TObjects
{
    /// <summary>
    /// Represents a background TObject.
    /// </summary>
    [TObjectInfo("background")]
    public class TBackground : TObject
    {
        public string image;
        public int unk1;
        public int unk2;
        public int unk3;
        public int fogData1;
        public int fogData2;
        public int fogData3;
        public int fogData4;
        public int fogData5;
        public int fogData6;
        public int fogData7;
        public int fogData8;
        public int fogDensity;
        public int unk4;
        public int unk5;
        public int unk6;
        public int unk7;
        public int fadeoutStart;
        public int fadeoutStop;
        public int numParticles;

        public int colorRed { get; set; }
        /// <summary>
        /// Green and blue have no storage of their own: they read and write the inherited members
        /// volume and relativeValuePlayer, so setting them changes those members too.
        /// </summary>
        public int colorGreen { get { return volume; } set { volume = value; } }
        public int colorBlue { get { return relativeValuePlayer; } set { relativeValuePlayer = value; } }

        public TBackground(int version)
            : base(version)
        {
        }
    }

    /// <summary>
    /// Loads backgrounds file and provides TBackgrounds list.
    /// </summary>
    public class TBackgroundsLoader : TObjectLoader<TBackground>
    {
        public TBackgroundsLoader()
            : base()
        {
            // Declares version 25 as the only supported version.
            this.supportedVersions = new int[] { 25 };
        }

        protected override TBackground OnLoadObject(int objectIndex)
        {
            TBackground b = new TBackground(version);
            // The reads below run between LoadTObjectBegin and LoadTObjectEnd; their order is the
            // order of values in the record, and each string labels the expected value.
            LoadTObjectBegin(b);
            b.image = LoadIdent("image");
            b.unk1 = LoadIntVal("unk1");
            b.unk2 = LoadIntVal("unk2");
            b.unk3 = LoadIntVal("unk3");
            b.fogData1 = LoadIntVal("fogData1");
            b.fogData2 = LoadIntVal("fogData2");
            b.fogData3 = LoadIntVal("fogData3");
            b.fogData4 = LoadIntVal("fogData4");
            b.fogData5 = LoadIntVal("fogData5");
            b.fogData6 = LoadIntVal("fogData6");
            b.fogData7 = LoadIntVal("fogData7");
            b.fogData8 = LoadIntVal("fogData8");
            b.fogDensity = LoadIntVal("fogDensity");
            b.unk4 = LoadIntVal("unk4");
            b.unk5 = LoadIntVal("unk5");
            b.unk6 = LoadIntVal("unk6");
            b.unk7 = LoadIntVal("unk7");
            b.fadeoutStart = LoadIntVal("fadeoutStart");
            b.fadeoutStop = LoadIntVal("fadeoutStop");
            b.numParticles = LoadIntVal("numParticles");
            // Only red is read explicitly; green and blue end up as whatever volume and
            // relativeValuePlayer hold.
            b.colorRed = LoadIntVal("rgb r");
            LoadTObjectEnd(b);

            return b;
        }
    }

    /// <summary>
    /// Saves backgrounds file.
    /// </summary>
    public class TBackgroundsWriter : TObjectWriter<TBackground>
    {
        protected override void OnWriteObject(TextWriter wr, TBackground b)
        {
            // Must mirror OnLoadObject value for value, starting with image and ending with
            // colorRed, exactly as the reads do.
            WriteTObjectBegin(b);
            wr.Write(b.image);
            wr.Write(b.unk1);
            wr.Write(b.unk2);
            wr.Write(b.unk3);
            wr.Write(b.fogData1);
            wr.Write(b.fogData2);
            wr.Write(b.fogData3);
            wr.Write(b.fogData4);
            wr.Write(b.fogData5);
            wr.Write(b.fogData6);
            wr.Write(b.fogData7);
            wr.Write(b.fogData8);
            wr.Write(b.fogDensity);
            wr.Write(b.unk4);
            wr.Write(b.unk5);
            wr.Write(b.unk6);
            wr.Write(b.unk7);
            wr.Write(b.fadeoutStart);
            wr.Write(b.fadeoutStop);
            wr.Write(b.numParticles);
            wr.Write(b.colorRed);
            WriteTObjectEnd(b);
            // Ends the record's line after the closing step.
            wr.WriteLine();
        }
    }
}
