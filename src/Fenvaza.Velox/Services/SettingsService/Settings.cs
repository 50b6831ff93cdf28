/*
 * Settings object with five quantification bit-depth scale factors; SettingsService fills it from
 * the "Settings" entry of its JSON file.
 */
namespace Fenvaza.Velox.Services.SettingsService
{
    public class Settings
    {
        public double NETQuantificationBitDepthScaleFactor { get; set; }

        public double IntQuantificationBitDepthScaleFactor { get; set; }

        public double IntPostFilteredQuantificationBitDepthScaleFactor { get; set; }

        public double AtQuantificationBitDepthScaleFactor { get; set; }

        public double WtQuantificationBitDepthScaleFactor { get; set; }
    }
}
