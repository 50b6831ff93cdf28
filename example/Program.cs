// Plays the host application: creates the plug-in, waits until it reaches Velox, sets up a dataset and acquires
// at the stage position X Y Z given on the command line, then disposes the plug-in so that the next run restores it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Interface.HealthCheck;

namespace Fenvaza.Velox.Example
{
    public static class Program
    {
        /// <summary>
        /// Returns 2 for a wrong argument count, 1 when the health check never reaches Ok, and 0
        /// after a completed acquisition; any exception propagates to the caller.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: Fenvaza.Velox.Example.exe X Y Z");
                return 2;
            }
            // Each argument is parsed with int.Parse, so "10 20 -5" gives X=10, Y=20, Z=-5, and a
            // non-integer argument throws before the plug-in is created.
            int[] stage = args.Select(int.Parse).ToArray();

            var plugin = new FenvazaModel.Fenvaza(new ConsoleLogger());
            Console.WriteLine($"Restored {plugin.Datasets.Count} dataset(s) from history");
            // Everything after construction sits in this try, so the finally disposes the plug-in
            // on the Ok path, the not-reachable path and any exception.
            try
            {
                IHealthCheck health = plugin.HealthCheck;
                if (!WaitForOk(health))
                {
                    Console.WriteLine($"Velox is not reachable: {health.Status}: {health.Hint}");
                    return 1;
                }
                var about = plugin.About;
                Console.WriteLine($"About: {about.FenvazaName} {about.FenvazaVersion} ({about.Id}) for {about.ApplicationName} {about.ApplicationVersion}, detectors {string.Join(", ", about.DetectorModels)}, selected {about.SelectedDetector}");

                // Setup runs before Acquire; the hints printed afterwards reflect the dataset
                // state after setup.
                IDataset dataset = plugin.CreateDataset("");
                ISetupResults setup = dataset.Setup();
                Console.WriteLine($"Setup {dataset.State}: estimated time {dataset.AcquisitionReporter.EstimatedTime}");
                Console.WriteLine(setup.ResolutionWidth == null ? "Resolution: none reported" : $"Resolution: {setup.ResolutionWidth} x {setup.ResolutionHeight}");
                Console.WriteLine($"Setup hint: {dataset.SetupHint}");
                Console.WriteLine($"Acquire hint: {dataset.CanAcquireHint}");

                // Subscribed before Acquire so that time-left updates raised during the
                // acquisition are printed.
                dataset.AcquisitionReporter.EstimatedTimeLeftChanged += (sender, e) => Console.WriteLine($"Time left: {dataset.AcquisitionReporter.EstimatedTimeLeft}");
                // The returned ids are the keys later passed to GetImageResult, one image result
                // per id.
                List<Guid> ids = dataset.Acquire(new StagePosition { X = stage[0], Y = stage[1], Z = stage[2] });

                IResults results = dataset.Results;
                foreach (IChannelMetadata channel in results.ChannelMetadaByChannelId.Values)
                {
                    // A channel whose group Guid matches no entry in ChannelGroupList yields null
                    // from FirstOrDefault, so "none" is printed.
                    string group = results.ChannelGroupList.FirstOrDefault(g => g.Guid == channel.ChannelGroupGuid)?.DisplayName ?? "none";
                    // X8 writes the ARGB value as eight uppercase hex digits, keeping leading
                    // zeros, e.g. 0xFF0000FF prints as FF0000FF.
                    Console.WriteLine($"Channel {channel.Name}: group {group}, colour #{channel.Color.ToArgb():X8}{(channel.IsAdditive ? ", additive" : "")}");
                }
                foreach (Guid id in ids)
                {
                    IImageResult result = results.GetImageResult(id);
                    Console.WriteLine($"Image result {result.ImagePath}");
                    Console.WriteLine("    " + string.Join(", ", result.Metadata.Select(entry => $"{entry.Key}={entry.Value}")));
                }
                return 0;
            }
            finally
            {
                plugin.Dispose();
            }
        }

        // Pumps the WPF dispatcher, as the host's UI thread does, until the health check reads Ok or 10 s have passed.
        private static bool WaitForOk(IHealthCheck health)
        {
            // The frame keeps PushFrame pumping messages while Continue is true; setting it false
            // makes PushFrame return.
            var frame = new DispatcherFrame();
            health.StatusChanged += (sender, e) =>
            {
                Console.WriteLine($"Health: {health.Status}");
                // A change to any non-Ok status sets Continue back to true and keeps waiting; only
                // Ok ends the loop early.
                frame.Continue = health.Status != HealthStatus.Ok;
            };
            health.HintChanged += (sender, e) => Console.WriteLine($"Health hint: {health.Hint}");
            var timeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            // Whichever comes first, Ok or this tick, ends the frame; if the status is already Ok
            // and never changes, the wait lasts the full 10 s and then returns true.
            timeout.Tick += (sender, e) => frame.Continue = false;
            timeout.Start();
            Dispatcher.PushFrame(frame);
            timeout.Stop();
            // The result is read from the live status rather than from how the frame ended, so a
            // timeout still returns true if the status is Ok.
            return health.Status == HealthStatus.Ok;
        }

        private class StagePosition : IAcquisitionParameters
        {
            public int X { get; set; }
            public int Y { get; set; }
            public int Z { get; set; }
            /// <summary>
            /// Initialised to an empty list, so the property is never null and acquisition gets no
            /// input image files.
            /// </summary>
            public List<string> InputImageFiles { get; } = new List<string>();
        }

        private class ConsoleLogger : IApplicationLogger
        {
            public void LogInfo(string message, string originator) => Console.WriteLine($"INFO  {originator}: {message}");
            /// <summary>
            /// The null-conditional prints nothing after the message when no exception is passed.
            /// </summary>
            public void LogWarn(string message, Exception exception, string originator) => Console.WriteLine($"WARN  {originator}: {message} {exception?.Message}");
            public void LogError(string message, Exception exception, string originator) => Console.WriteLine($"ERROR {originator}: {message} {exception?.Message}");
        }
    }
}
