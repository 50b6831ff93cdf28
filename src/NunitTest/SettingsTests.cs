/*
 * Checks the plug-in's settings code through NUnit: saved settings reach the assembly's .config
 * file and a new data directory also moves the history image path; the service locator builds a
 * registered service once under concurrent requests and can initialize again after a failing
 * factory; and concurrent SetValue calls lose nothing. Tests that change persisted state put it
 * back in finally blocks.
 */
using Fenvaza.Velox.External;
using Fenvaza.Velox.HistoryTracking;
using Fenvaza.Velox.Services.ServiceContainer;
using Fenvaza.Velox.Services.SettingsService;
using NUnit.Framework;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Fenvaza.Velox.VeloxSettings
{
    [TestFixture]
    public class SettingsTests
    {
        [Test]
        public void SavedSettingsAreWrittenToThePluginConfiguration()
        {
            // Kept so the finally block can restore them, since SaveSettings persists these values
            // for every later test.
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
            // The factory counts its calls and sleeps 100 ms, so the background request below is
            // likely still inside it when the foreground requests arrive.
            locator.RegisterService<ISettingsService>(() => { created++; Thread.Sleep(100); return new SettingsService(); });

            var first = Task.Run(() => locator.GetService<ISettingsService>());
            Assert.AreSame(locator.GetService<ISettingsService>(), locator.GetService<ISettingsService>());
            Assert.AreSame(first.Result, locator.GetService<ISettingsService>());
            Assert.AreEqual(1, created);
            Assert.IsTrue(locator.GetService<ISettingsService>().HasValue("Settings"));
        }

        [Test]
        public void ServiceLocatorInitializesAgainAfterAFailedFactory()
        {
            var locator = new ServiceLocator();
            int attempts = 0;
            // attempts++ compares the old value, so attempt 0 throws and attempt 1 returns a
            // service.
            locator.RegisterService<ISettingsService>(() => attempts++ == 0 ? throw new IOException("settings unreadable") : new SettingsService());

            Assert.Throws<IOException>(locator.InitializeServices);
            // Run on another thread with a 5 s limit, so a lock still held by the failed call
            // shows up as a failed wait instead of a hung test.
            Assert.IsTrue(Task.Run(() => locator.InitializeServices()).Wait(5000), "the failed initialization kept its lock");
            Assert.IsTrue(locator.IsServicesInitialized);
        }

        [Test]
        public void SettingsServiceKeepsValuesSetAtTheSameTime()
        {
            var service = new SettingsService();
            // Saving the file's text lets the finally block undo whatever the twenty parallel
            // SetValue calls write to it.
            string file = Path.Combine(Path.GetDirectoryName(typeof(SettingsService).Assembly.Location), "Fenvaza.Velox.config.json");
            string original = File.ReadAllText(file);
            try
            {
                Parallel.For(0, 20, i => service.SetValue("Value" + i, new { Index = i }));
                Assert.IsTrue(Enumerable.Range(0, 20).All(i => service.HasValue("Value" + i)), "a value set at the same time as another was lost");
            }
            finally
            {
                File.WriteAllText(file, original);
            }
        }
    }
}
