/*
 * Parses Velox metadata XML files with VeloxMetaDataReader.CreateMetadataObject and checks the
 * VeloxMetadata it returns. An element-image file must yield element, energy lines, quantification
 * mode and colour. A STEM-image file must leave those null or Transparent while sharing geometry,
 * dwell and pixel size. Numbers must parse the same under a comma-decimal culture. A missing file
 * or a file without custom fields must parse without throwing.
 */
using Fenvaza.Velox.HistoryTracking;
using NUnit.Framework;
using System;
using System.Drawing;
using System.IO;

namespace Fenvaza.Velox.MetaData
{
    [TestFixture]
    public class MetadataParseTests
    {
        /// <summary>
        /// These paths are relative; most tests join them to the NUnit test directory so the result
        /// does not depend on the working directory.
        /// </summary>
        private const string ElementSimulatorMetadataFile = "TestFiles/ElementImageSimulator.xml";
        private const string StemSimulatorMetadataFile = "TestFiles/StemImageSimulator.xml";
        private const string StemSimulatorNoCustomFieldsMetadataFile = "TestFiles/StemImageSimulatorNoCustomFields.xml";

        [Test]
        public void BasicRead_ElementImage_Simulator()
        {
            var testsDir = TestContext.CurrentContext.TestDirectory;
            string metadataFilepath = Path.Combine(testsDir, ElementSimulatorMetadataFile);
            VeloxMetadata data = VeloxMetaDataReader.CreateMetadataObject(metadataFilepath);

            Assert.IsTrue(data.Element.Equals("Au"), "Incorrect value parsed for Element. Expected 'Au', but got " + data.Element);
            Assert.IsTrue(data.Detector.Equals("SuperXG1"), "Incorrect value parsed for Detector. Expected 'SuperXG1', but got " + data.Detector);
            // The expected path is a verbatim string, so its single backslashes match the parsed
            // value; the failure text uses a regular string, where doubled backslashes stand for
            // single ones.
            Assert.IsTrue(data.ExperimentFilepath.Equals(@"C:\Users\factory\Documents\MicroscopeData\20180404\SI EDS-HAADF-BF 0133.emd"), "Incorrect value parsed for ExperimentFilepath. Expected '\"" + @"C:\\Users\\factory\\Documents\\MicroscopeData\\20180404\\SI EDS-HAADF-BF 0133.emd" + "\"', but got " + data.ExperimentFilepath);
            Assert.IsTrue(data.ImageHeight == 512, string.Format("Incorrect value parsed for ImageHeight. Expected '512', but got {0}", data.ImageHeight));
            Assert.IsTrue(data.ImageWidth == 512, string.Format("Incorrect value parsed for ImageWidth. Expected '512', but got {0}", data.ImageWidth));
            Assert.IsTrue(data.Optics.Equals("Stem"), "Incorrect value parsed for Optics. Expected 'Stem', but got " + data.Optics);
            Assert.IsTrue(data.QuantificationMode.Equals("Int"), "Incorrect value parsed for QuantificationMode. Expected 'Int', but got " + data.QuantificationMode);
            Assert.IsTrue(data.StemMagnification.Equals("40000"), "Incorrect value parsed for StemMagnification. Expected '40000', but got " + data.StemMagnification);
            // The channels are checked one by one because the expected colour is A=255, R=0,
            // G=255, B=0. Color.Green is (0, 128, 0), so comparing against it would fail.
            bool isGreen = data.DefaultColor.A == 255 && data.DefaultColor.R == 0 && data.DefaultColor.G == 255 && data.DefaultColor.B == 0;
            Assert.IsTrue(isGreen, string.Format("Incorrect value parsed for DefaultColor. Expected 'Green', but got {0}", data.DefaultColor));
            // Exact double equality: the parsed text must give exactly the literal 0.00001, not
            // just a value close to it.
            Assert.IsTrue(data.Dwell.Equals(0.00001), string.Format("Incorrect value parsed for Dwell. Expected '1.0000000000000001e-005', but got {0}", data.Dwell));
            Assert.IsTrue(data.EnergyLines.Equals("L3-M5;L3-M4"), "Incorrect value parsed for EnergyLines. Expected 'L3-M5;L3-M4', but got " + data.EnergyLines);
            Assert.IsTrue(data.PixelSizeX.Equals(4.8828125E-09), string.Format("Incorrect value parsed for PixelSizeX. Expected '4.8828125000000004e-009', but got {0}", data.PixelSizeX));
            Assert.IsTrue(data.PixelSizeY.Equals(4.8828125E-09), string.Format("Incorrect value parsed for PixelSizeY. Expected '4.8828125000000004e-009', but got {0}", data.PixelSizeY));
        }

        [Test]
        public void BasicRead_StemImage_Simulator()
        {
            var testsDir = TestContext.CurrentContext.TestDirectory;
            string metadataFilepath = Path.Combine(testsDir, StemSimulatorMetadataFile);
            VeloxMetadata data = VeloxMetaDataReader.CreateMetadataObject(metadataFilepath);

            // A STEM image has no element, so the reader must leave Element null instead of using
            // an empty string.
            Assert.IsNull(data.Element, "Expected a null value for Element but got " + data.Element);
            Assert.IsTrue(data.Detector.Equals("HAADF"), "Incorrect value parsed for Detector. Expected 'HAADF', but got " + data.Detector);
            Assert.IsTrue(data.ExperimentFilepath.Equals(@"C:\Users\factory\Documents\MicroscopeData\20180404\SI EDS-HAADF 0134.emd"), "Incorrect value parsed for ExperimentFilepath. Expected 'C:\\Users\\factory\\Documents\\MicroscopeData\\20180404\\SI EDS-HAADF 0134.emd', but got " + data.ExperimentFilepath);
            Assert.IsTrue(data.ImageHeight == 512, string.Format("Incorrect value parsed for ImageHeight. Expected '512', but got {0}", data.ImageHeight));
            Assert.IsTrue(data.ImageWidth == 512, string.Format("Incorrect value parsed for ImageWidth. Expected '512', but got {0}", data.ImageWidth));
            Assert.IsTrue(data.Optics.Equals("Stem"), "Incorrect value parsed for Optics. Expected 'Stem', but got " + data.Optics);
            Assert.IsNull(data.QuantificationMode, "Expected quantification mode to be null, but got " + data.QuantificationMode);
            Assert.IsTrue(data.StemMagnification.Equals("40000"), "Incorrect value parsed for StemMagnification. Expected '40000', but got " + data.StemMagnification);
            // An image without a colour must get Color.Transparent. The == operator on Color also
            // compares the known-colour identity, so an ARGB-only transparent value would not
            // pass.
            Assert.IsTrue(data.DefaultColor == Color.Transparent, string.Format("Incorrect value parsed for DefaultColor. Expected 'Transparent', but got {0}", data.DefaultColor));
            Assert.IsTrue(data.Dwell.Equals(0.00001), string.Format("Incorrect value parsed for Dwell. Expected '1.0000000000000001e-005', but got {0}", data.Dwell));
            Assert.IsNull(data.EnergyLines, "Expected a null value for EnergyLines, but got " + data.EnergyLines);
            Assert.IsTrue(data.PixelSizeX.Equals(4.8828125E-09), string.Format("Incorrect value parsed for PixelSizeX. Expected '4.8828125000000004e-009', but got {0}", data.PixelSizeX));
            Assert.IsTrue(data.PixelSizeY.Equals(4.8828125E-09), string.Format("Incorrect value parsed for PixelSizeY. Expected '4.8828125000000004e-009', but got {0}", data.PixelSizeY));
        }

        [Test]
        [SetCulture("de-DE")]
        public void BasicRead_CommaDecimalCulture_ParsesInvariantNumbers()
        {
            string metadataFilepath = Path.Combine(TestContext.CurrentContext.TestDirectory, ElementSimulatorMetadataFile);
            VeloxMetadata data = VeloxMetaDataReader.CreateMetadataObject(metadataFilepath);

            Assert.AreEqual(4.8828125E-09, data.PixelSizeX);
            Assert.AreEqual(4.8828125E-09, data.PixelSizeY);
            Assert.AreEqual(0.00001, data.Dwell);
        }

        [Test]
        public void BasicRead_MissingFile_GracefulParse()
        {
            // "nothing" is not an existing file. The test passes as long as CreateObject returns
            // without throwing.
            VeloxMetadata data = VeloxMetaDataReader.CreateMetadataObject("nothing");
        }

        [Test]
        public void BasicRead_NoCustomFields_GracefulParse()
        {
            // Unlike the other tests, this path is not joined to the test directory, so it is
            // resolved against the current working directory.
            VeloxMetadata data = VeloxMetaDataReader.CreateMetadataObject(StemSimulatorNoCustomFieldsMetadataFile);
        }
    }
}
