// Stand-in for the host application's SDK utilities (Fenvaza.Utils) that the plug-in calls.
using BitMiracle.LibTiff.Classic;

namespace Fenvaza.Utils
{
    public static class TiffCompressionConfig
    {
        public static Compression AnalyticTiffCompressOption => Compression.LZW;
    }

    public static class FenvazaUtilities
    {
        /// <summary>
        /// Copies the Velox tags of the source TIFF into the destination TIFF. Returns whether any tag was copied.
        /// </summary>
        public static bool CopyVeloxTiffTags(string source, string destination)
        {
            TiffTag[] veloxTags = { TiffTag.IMAGEDESCRIPTION, TiffTag.SOFTWARE, TiffTag.DATETIME };
            bool copied = false;
            using (Tiff sourceTiff = Tiff.Open(source, "r"))
            using (Tiff destinationTiff = Tiff.Open(destination, "r+"))
            {
                foreach (TiffTag tag in veloxTags)
                {
                    FieldValue[] value = sourceTiff.GetField(tag);
                    if (value != null)
                    {
                        copied |= destinationTiff.SetField(tag, value[0].ToString());
                    }
                }
                if (copied)
                {
                    destinationTiff.RewriteDirectory();
                }
            }
            return copied;
        }
    }
}
