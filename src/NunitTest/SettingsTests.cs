using Fenvaza.Velox.External;
using Fenvaza.Velox.HistoryTracking;
using Fenvaza.Velox.Services.ServiceContainer;
using Fenvaza.Velox.Services.SettingsService;
using NUnit.Framework;
using System.Collections.Generic;
using System.Configuration;

namespace Fenvaza.Velox.VeloxSettings
{
    [TestFixture]
    public class SettingsTests
    {
        [Test]
        public void SavedSettingsAreWrittenToThePluginConfiguration()
        {
            var modes = Settings.QuantificationMode;
            var directory = Settings.DataDirectory;
            try
            {
                Settings.QuantificationMode = QuantificationMode.Deconvoluted | QuantificationMode.AtomicPercent;
                Settings.SaveSettings();
                Settings.UpdateDataDirectory("OtherData");

                var config = ConfigurationManager.OpenExeConfiguration(typeof(Settings).Assembly.Location);
                Assert.AreEqual("Deconvoluted, AtomicPercent", config.AppSettings.Settings["QuantificationModes"].Value);
                Assert.AreEqual("OtherData", Settings.DataDirectory);
                StringAssert.StartsWith("OtherData", HistoryManager.ImagePath);
            }
            finally
            {
                Settings.QuantificationMode = modes;
                Settings.SaveSettings();
                Settings.UpdateDataDirectory(directory);
            }
        }

        [Test]
        public void ServiceLocatorCreatesEachRegisteredServiceOnce()
        {
            var locator = new ServiceLocator();
            Assert.Throws<KeyNotFoundException>(() => locator.GetService<ISettingsService>());
            int created = 0;
            locator.RegisterService<ISettingsService>(() => { created++; return new SettingsService(); });

            Assert.AreSame(locator.GetService<ISettingsService>(), locator.GetService<ISettingsService>());
            Assert.AreEqual(1, created);
            Assert.IsTrue(locator.GetService<ISettingsService>().HasValue("Settings"));
        }
    }
}
