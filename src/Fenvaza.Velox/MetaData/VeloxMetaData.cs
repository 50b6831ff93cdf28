/*
 * VeloxMetadata holds the image geometry, scan values and element details read from one XML
 * metadata file; its ...Key properties name the custom properties that hold the element details.
 * VeloxMetaDataReader.CreateMetadataObject loads the XML, reads fixed values by dotted element
 * paths through GetData and SearchForValue, collects every custom property into a dictionary, and
 * reads the element entries only when the detector is not one of the listed STEM detectors.
 * Numbers that are missing or cannot be parsed become 0; missing strings become null with a
 * warning logged; a missing file gives a default object.
 */
using Fenvaza.Velox.FenvazaModel.LoggerModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Fenvaza.Velox.MetaData
{
    public class VeloxMetadata
    {
        /// <summary>
        /// A detector in this list skips the element, quantification, energy-line and color
        /// lookups. Matching is exact and case-sensitive, and a null detector is not in the list.
        /// </summary>
        private readonly List<string> stemDetectorsList = new List<string> { "HAADF", "BF", "DF4", "DF2" };

        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public string Detector { get; set; }

        public double PixelSizeX { get; set; }

        public double PixelSizeY { get; set; }

        public double Dwell { get; set; }

        public int Frames { get; set; }

        /// <summary>
        /// Fixed custom-property names, used by the reader as dictionary keys.
        /// </summary>
        public string ElementKey
        {
            get { return "Velox.Element.Symbol"; }
        }

        public string Element { get; set; }

        public string QuantificationModeKey
        {
            get { return "Velox.QuantificationMode"; }
        }

        public string QuantificationMode { get; set; }

        public string EnergyLinesKey
        {
            get { return "Velox.Element.EnergyLines"; }
        }

        public string EnergyLines { get; set; }

        public string ExperimentFilepathKey
        {
            get { return "Velox.ExperimentFilepath"; }
        }

        public string ExperimentFilepath { get; set; }

        public string StemMagnificationKey
        {
            get { return "StemMagnification"; }
        }

        public string StemMagnification { get; set; }

        public List<string> STEMDetectorsList
        {
            get { return this.stemDetectorsList; }
        }

        public string DefaultColorKey
        {
            get { return "Velox.Element.Color"; }
        }

        public Color DefaultColor { get; set; }

        /// <summary>
        /// The reader never sets this, so it always keeps the "Stem" default here.
        /// </summary>
        public string Optics { get; set; } = "Stem";

        public VeloxMetadata()
        {
            // Transparent stays when no valid color value is found.
            this.DefaultColor = Color.Transparent;
        }
    }

    public static class VeloxMetaDataReader
    {
        public static VeloxMetadata CreateMetadataObject(string metadataFile)
        {
            // A missing file is not an error: the caller gets zeros, nulls and the defaults.
            if (!File.Exists(metadataFile))
            {
                Log.Warn("No metadata file " + metadataFile + " found. Nothing to parse. Returning empty metadata");
                return new VeloxMetadata();
            }

            VeloxMetadata metaData = new VeloxMetadata();
            // Malformed XML makes XElement.Load throw, and nothing here catches it.
            XElement md = XElement.Load(metadataFile);

            // parse the width and height
            metaData.ImageWidth = int.TryParse(GetData(md, "ScanSettings.ScanSize.Width", "Image Width"), out int imageWidth) ? imageWidth : 0;
            metaData.ImageHeight = int.TryParse(GetData(md, "ScanSettings.ScanSize.Height", "Image Height"), out int imageHeight) ? imageHeight : 0;

            // parse pixel sizes
            metaData.PixelSizeX = double.TryParse(GetData(md, "BinaryResult.PixelSize.X", "Pixel Size X"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double pixelSizeX) ? pixelSizeX : 0D;
            metaData.PixelSizeY = double.TryParse(GetData(md, "BinaryResult.PixelSize.Y", "Pixel Size Y"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double pixelSizeY) ? pixelSizeY : 0D;

            // parse dwell time
            metaData.Dwell = double.TryParse(GetData(md, "ScanSettings.DwellTime", "Dwell"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double dwell) ? dwell : 0D;

            // parse number of frames
            metaData.Frames = int.TryParse(GetData(md, "BinaryResult.FilterFrameCount", "Frames"), out int frames) ? frames : 0;
            metaData.Detector = GetData(md, "BinaryResult.Detector", "Detector");

            // Gathers the CustomProperties elements of every CustomPropertyGroup that sits
            // directly under the root.
            IEnumerable<XElement> customProperties = md.Elements("CustomPropertyGroup").Elements("CustomProperties");
            Dictionary<string, string> customPropDict = new Dictionary<string, string>();
            foreach (XElement customProp in customProperties)
            {
                // Each element must carry the key as its first attribute and the value as the next
                // one; an element with fewer than two attributes throws NullReferenceException,
                // and a repeated key makes Add throw. Neither is caught here.
                XAttribute propName = customProp.FirstAttribute;
                string key = propName.Value;
                string value = propName.NextAttribute.Value;
                customPropDict.Add(key, value);
            }

            metaData.ExperimentFilepath = GetCustomData(customPropDict, metaData.ExperimentFilepathKey, "EMD File");
            metaData.StemMagnification = GetCustomData(customPropDict, metaData.StemMagnificationKey, "Stem Mag");

            // Element-related properties stay null for STEM detector images.
            if (!metaData.STEMDetectorsList.Contains(metaData.Detector))
            {
                metaData.Element = GetCustomData(customPropDict, metaData.ElementKey, "Element");
                metaData.QuantificationMode = GetCustomData(customPropDict, metaData.QuantificationModeKey, "Quantification Mode");
                metaData.EnergyLines = GetCustomData(customPropDict, metaData.EnergyLinesKey, "Energy Lines");

                string colorValueStr = GetCustomData(customPropDict, metaData.DefaultColorKey, "Default Color");
                // Parsed as a decimal packed ARGB value; for example, 4294901760 is 0xFFFF0000 and
                // gives opaque red.
                if (colorValueStr != null && uint.TryParse(colorValueStr, out uint colorValue))
                {
                    metaData.DefaultColor = UIntToColor(colorValue);
                }
            }

            return metaData;
        }

        /// <summary>
        /// Splits the dotted key into path steps and walks them from the root. For
        /// "ScanSettings.ScanSize.Width" that is
        /// root.Element("ScanSettings").Element("ScanSize").Element("Width"). If the last step is
        /// missing, the result is null without a warning. If an earlier step is missing, the next
        /// step is taken on null, and the resulting exception is caught and logged.
        /// </summary>
        private static string GetData(XElement root, string key, string propertyName)
        {
            try
            {
                string[] keys = key.Split(new[] { '.' });
                Queue<string> keysQueue = new Queue<string>();
                foreach (string dictKey in keys)
                {
                    keysQueue.Enqueue(dictKey);
                }

                XElement value = SearchForValue(root, keysQueue);
                return value?.Value;
            }
            catch (Exception e)
            {
                Log.Warn("Failed to parse/find value for property: " + propertyName + " (searched for " + key + ")", e);
            }

            return null;
        }

        /// <summary>
        /// Missing keys are logged and give null, so callers must accept null.
        /// </summary>
        private static string GetCustomData(Dictionary<string, string> customProps, string key, string propertyName)
        {
            if (customProps.ContainsKey(key))
            {
                return customProps[key];
            }
            else
            {
                Log.Warn("Failed to parse/find value for property: " + propertyName + " (searched for " + key + ")");
                return null;
            }
        }

        /// <summary>
        /// Each call consumes one path step, so the recursion depth equals the number of dotted
        /// parts; an empty queue returns the current element.
        /// </summary>
        private static XElement SearchForValue(XElement element, Queue<string> keys)
        {
            if (keys.Count == 0)
            {
                return element;
            }

            string key = keys.Dequeue();
            return SearchForValue(element.Element(key), keys);
        }

        /// <summary>
        /// Expects 0xAARRGGBB packing; each shift moves one byte down, and the byte cast keeps only
        /// the low eight bits.
        /// </summary>
        private static Color UIntToColor(uint color)
        {
            byte a = (byte)(color >> 24);
            byte r = (byte)(color >> 16);
            byte g = (byte)(color >> 8);
            byte b = (byte)(color >> 0);
            return Color.FromArgb(a, r, g, b);
        }
    }
}
