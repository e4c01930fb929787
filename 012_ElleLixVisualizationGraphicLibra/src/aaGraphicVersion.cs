namespace ElleLix.Visualization.GraphicLibrary
{
    using System;
    using System.IO;

    public sealed class aaGraphicVersion
    {
        private aaGraphicVersion() { }

        //Increment this value every time the graphic file format changes!
        public static readonly uint LatestVersion = 204;

        // Versions at which a format change happened, named by their number; loaders compare the
        // stored version against them.
        internal const uint GRPH_XMLVER1 = 1;
        internal const uint GRPH_BINVER30 = 30;
        internal const uint GRPH_BINVER33 = 33;
        internal const uint GRPH_BINVER53 = 53;
        internal const uint GRPH_BINVER82 = 82;

        internal static void Save(BinaryWriter bw)
        {
            // The marker byte is above 30, which is how Load tells a versioned file from a version
            // 1 file.
            byte presignKeyMarker = 0x32;
            bw.Write(presignKeyMarker);
            bw.Write(LatestVersion);
        }

        internal static uint Load(BinaryReader br)
        {
            //Seek to a legal version number.
            byte keyMarker = br.ReadByte();
            //If we see a version number here, then this is the old
            //format (i.e. Version 1).
            if (keyMarker <= 30)
            {
                return 1;
            }
            else
            {
                uint graphicVersion = br.ReadUInt32();
                return graphicVersion;
            }
        }
    }
}
