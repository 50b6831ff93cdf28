/*
 * Runs a full acquisition with Integrated and WeightPercent quantification and checks what the
 * results hold. It covers the channel names, colours, additivity and group, the per-image metadata
 * and extra files, and the 16-bit image written for each weight-percent channel. The test changes
 * the settings service's scale factor and the static quantification mode, and puts both back in
 * finally.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset.Results;
using NUnit.Framework;
using Fenvaza.Velox.External;
using Fenvaza.Velox.Services;
using Fenvaza.Velox.Services.SettingsService;
using OpenCvSharp;
using System.Drawing;
using System.Linq;

namespace Fenvaza.Velox.FenvazaModel.ResultsModel
{
    [TestFixture, ManualTest]
    public class ResultsTests : IResultsTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(this.applicationLoggerStub);
        }

        [Test]
        public void AcquisitionGivesChannelsPerModeAndScaled16BitImages()
        {
            // Keeps the original settings object for restoring, then stores a separately fetched
            // copy with the weight-percent scale factor set to 50.
            var settingsService = FenvazaServices.GetService<ISettingsService>();
            var original = settingsService.Settings;
            var scaled = settingsService.GetValue<Services.SettingsService.Settings>("Settings");
            scaled.WtQuantificationBitDepthScaleFactor = 50;
            settingsService.SetValue("Settings", scaled);
            var modes = VeloxSettings.Settings.QuantificationMode;
            VeloxSettings.Settings.QuantificationMode = QuantificationMode.Integrated | QuantificationMode.WeightPercent;
            try
            {
                var dataset = CreateSetUpDataset();
                var first = dataset.Acquire(new StagePosition(10, 20, 5));
                var second = dataset.Acquire(new StagePosition(-3, 7, 0));
                var results = dataset.Results;
                var channels = results.ChannelMetadaByChannelId.Values.ToDictionary(channel => channel.Name);

                // One HAADF channel plus an Int and a Wt channel for each of two elements makes
                // five. Each acquisition returns one image id per channel, so the first gives 5.
                CollectionAssert.AreEquivalent(new[] { "Stem_HAADF", "Au (Int)", "Cu (Int)", "Au (Wt)", "Cu (Wt)" }, channels.Keys);
                Assert.AreEqual(5, first.Count);
                Assert.AreEqual(Color.White, channels["Stem_HAADF"].Color);
                Assert.IsFalse(channels["Stem_HAADF"].IsAdditive);
                Assert.AreEqual(Color.FromArgb(255, 255, 215, 0), channels["Au (Wt)"].Color);
                Assert.IsTrue(channels["Au (Wt)"].IsAdditive);
                // The Au (Wt) channel's group is looked up by its Guid and must be displayed as
                // "wt%".
                Assert.AreEqual("wt%", results.ChannelGroupList.Single(group => group.Guid == channels["Au (Wt)"].ChannelGroupGuid).DisplayName);

                // Collects the Au (Wt) image results from both acquisitions in order, matching on
                // the channel id whose name is "Au (Wt)".
                var gold = first.Concat(second).Select(results.GetImageResult).Where(result => result.ChannelId == results.ChannelMetadaByChannelId.Single(c => c.Value.Name == "Au (Wt)").Key).ToList();
                Assert.AreEqual(new[] { "Image Wt 1", "Image Wt 2" }, gold.Select(result => result.Metadata["ImageName"]));
                Assert.AreEqual("L3-M5;L3-M4", gold[0].Metadata["EnergyLines"]);
                Assert.AreEqual("40000", gold[0].Metadata["StemMagnification"]);
                // ExtraFiles keeps this order, so index 0 below is the exported image file.
                Assert.AreEqual(new[] { "Image File", "Emd File", "Metadata File" }, gold[0].ExtraFiles.Select(file => file.Name));

                StringAssert.EndsWith(" normalized.tiff", gold[0].ImagePath);
                // AnyDepth keeps the 16-bit depth instead of converting to 8-bit.
                using (var exported = Cv2.ImRead(gold[0].ExtraFiles[0].File, ImreadModes.AnyDepth))
                using (var converted = Cv2.ImRead(gold[0].ImagePath, ImreadModes.AnyDepth))
                using (var other = Cv2.ImRead(gold[1].ImagePath, ImreadModes.AnyDepth))
                using (var expected = new Mat())
                {
                    // Multiplies each exported pixel by 50 and saturates into unsigned 16-bit. A
                    // pixel of 0.5 becomes 25, and one of 2000 would clip at 65535. An L1 norm of
                    // 0 means the converted image matches exactly.
                    exported.ConvertTo(expected, MatType.CV_16UC1, 50);
                    Assert.AreEqual(MatType.CV_16UC1, converted.Type());
                    Assert.AreEqual(0, Cv2.Norm(expected, converted, NormTypes.L1));
                    // Images from stage positions (10, 20, 5) and (-3, 7, 0) must differ in at
                    // least one pixel.
                    Assert.AreNotEqual(0, Cv2.Norm(converted, other, NormTypes.L1), "two stage positions gave the same image");
                }
            }
            finally
            {
                VeloxSettings.Settings.QuantificationMode = modes;
                settingsService.SetValue("Settings", original);
            }
        }
    }
}
