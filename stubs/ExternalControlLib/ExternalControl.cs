// Stand-in for Thermo Scientific Velox's External Control COM server (ExternalControlLib.ExternalControl), which
// needs Velox and a microscope. It plays a running instrument with fixed settings: an acquisition runs on a thread
// of its own, reports its progress and exports a HAADF image and one map per element and quantification mode, as
// 16-bit TIFF files with Velox's metadata XML beside them. While the environment variable VELOX_OFFLINE is 1 it
// plays Velox being closed: creating it and every call on it throw COMException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using BitMiracle.LibTiff.Classic;

namespace ExternalControlLib
{
    public class ExternalControl : IExternalControl
    {
        private const int ScanSize = 256;
        private const double DwellTime = 10e-6;
        private const int FrameCount = 1;
        private const double PixelSize = 4.8828125E-09;
        private const string StemMagnification = "40000";
        private const int ProgressSteps = 4;

        // symbol, energy lines, colour (ARGB)
        private static readonly string[][] Sample =
        {
            new[] { "Au", "L3-M5;L3-M4", "4294956800" },
            new[] { "Cu", "K-L3;K-L2", "4290278195" }
        };

        private static readonly string[] ModeNames = { "Int", "Net", "Wt", "At" };

        private readonly object sync = new object();
        private Thread acquisition;
        private ManualResetEvent ending;
        private bool aborted;

        public event _IExternalControlEvents_AcquisitionErrorEventHandler AcquisitionError;
        public event _IExternalControlEvents_AcquisitionStoppedEventHandler AcquisitionStopped;
        public event _IExternalControlEvents_UpdateProgressEventHandler UpdateProgress;

        public ExternalControl()
        {
            CheckRunning();
        }

        public ControlState ControlState()
        {
            CheckRunning();
            return ExternalControlLib.ControlState.ControlState_Available;
        }

        public AcquisitionState AcquisitionState(AcquisitionType AcquisitionType)
        {
            CheckRunning();
            return acquisition != null ? ExternalControlLib.AcquisitionState.AcquisitionState_Busy : ExternalControlLib.AcquisitionState.AcquisitionState_Idle;
        }

        public double AcquisitionTime(AcquisitionType AcquisitionType, AcquisitionSettingsCollection pIAcquisitionSettingsCollection)
        {
            CheckRunning();
            return ScanSize * ScanSize * DwellTime * FrameCount;
        }

        public uint[] AcquisitionImageSize()
        {
            CheckRunning();
            return new uint[] { ScanSize, ScanSize };
        }

        public void FinalizeExperiment(AcquisitionType AcquisitionType)
        {
            CheckRunning();
        }

        public void StartAcquisitionEx(AcquisitionType AcquisitionType, AcquisitionSettingsCollection pIAcquisitionSettingsCollection, CustomFields pCustomFields, string experimentPath, string experimentName, string experimentOutputTypeName)
        {
            CheckRunning();
            uint modes = pIAcquisitionSettingsCollection.OfType<IEdsAcquisitionSettings>().Aggregate(0u, (all, eds) => all | eds.QuantificationModes);
            double[] stage = new[] { "Stage.MapsX", "Stage.MapsY", "Stage.MapsZ" }.Select(key => Convert.ToDouble(pCustomFields[key])).ToArray();
            lock (sync)
            {
                if (acquisition != null)
                {
                    throw new COMException("Velox is busy acquiring");
                }
                aborted = false;
                ending = new ManualResetEvent(false);
                acquisition = new Thread(() => Acquire(AcquisitionType, modes, stage, experimentPath, experimentName)) { IsBackground = true };
                acquisition.Start();
            }
        }

        public void StopAcquisition(AcquisitionType AcquisitionType)
        {
            EndAcquisition(false);
        }

        public void AbortAcquisition(AcquisitionType AcquisitionType)
        {
            EndAcquisition(true);
        }

        private void EndAcquisition(bool abort)
        {
            CheckRunning();
            Thread running = acquisition;
            if (running == null)
            {
                return;
            }
            aborted = abort;
            ending.Set();
            running.Join();
        }

        private void Acquire(AcquisitionType type, uint modes, double[] stage, string path, string name)
        {
            string error = modes == 0 ? "No quantification mode selected" : null;
            double stepSeconds = AcquisitionTime(type, null) / ProgressSteps;
            for (int step = 1; error == null && step < ProgressSteps && !ending.WaitOne(TimeSpan.FromSeconds(stepSeconds)); step++)
            {
                Raise(() => UpdateProgress?.Invoke(type, (double)step / ProgressSteps));
            }
            if (error == null && aborted)
            {
                error = "Acquisition aborted";
            }
            else if (error == null)
            {
                Export(modes, stage, path, name);
            }
            acquisition = null;
            Raise(() =>
            {
                if (error != null)
                    AcquisitionError?.Invoke(type, error);
                else
                    AcquisitionStopped?.Invoke(type);
            });
        }

        // An exception thrown by a client's event handler goes back to the server, as with COM, and ends nothing.
        private static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Velox: event handler failed: " + e);
            }
        }

        private static void Export(uint modes, double[] stage, string path, string name)
        {
            Directory.CreateDirectory(path);
            string experiment = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), name + ".emd");
            WriteImage(Path.Combine(path, name + "_HAADF"), "HAADF", experiment, null, null, (x, y) => Signal(stage, x, y, 0) % 65536);
            for (int mode = 0; mode < ModeNames.Length; mode++)
            {
                if ((modes & (1u << mode)) == 0)
                {
                    continue;
                }
                for (int element = 0; element < Sample.Length; element++)
                {
                    // Wt and At maps hold percentages, Int and Net maps hold counts.
                    int range = mode >= 2 ? 101 : 4096;
                    int seed = element + 1;
                    WriteImage(Path.Combine(path, $"{name}_{Sample[element][0]}_{ModeNames[mode]}"), "SuperXG1", experiment, Sample[element], ModeNames[mode],
                        (x, y) => Signal(stage, x, y, seed) % range);
                }
            }
        }

        private static long Signal(double[] stage, int x, int y, int seed)
        {
            return Math.Abs((long)(stage[0] * 31 + stage[1] * 17 + stage[2] * 7) + x * (3 + seed) + y * (5 + seed));
        }

        private static void WriteImage(string basePath, string detector, string experiment, string[] element, string mode, Func<int, int, long> pixel)
        {
            var properties = new List<string[]>
            {
                new[] { "Velox.ExperimentFilepath", experiment },
                new[] { "StemMagnification", StemMagnification }
            };
            if (element != null)
            {
                properties.Add(new[] { "Velox.Element.Symbol", element[0] });
                properties.Add(new[] { "Velox.QuantificationMode", mode });
                properties.Add(new[] { "Velox.Element.EnergyLines", element[1] });
                properties.Add(new[] { "Velox.Element.Color", element[2] });
            }
            XElement metadata = new XElement("Metadata",
                new XElement("ScanSettings",
                    new XElement("ScanSize", new XElement("Width", ScanSize), new XElement("Height", ScanSize)),
                    new XElement("DwellTime", DwellTime.ToString("R", CultureInfo.InvariantCulture))),
                new XElement("BinaryResult",
                    new XElement("PixelSize",
                        new XElement("X", PixelSize.ToString("R", CultureInfo.InvariantCulture)),
                        new XElement("Y", PixelSize.ToString("R", CultureInfo.InvariantCulture))),
                    new XElement("FilterFrameCount", FrameCount),
                    new XElement("Detector", detector)),
                new XElement("CustomPropertyGroup",
                    properties.Select(p => new XElement("CustomProperties", new XAttribute("name", p[0]), new XAttribute("value", p[1])))));
            metadata.Save(basePath + ".xml");

            using (Tiff tiff = Tiff.Open(basePath + ".tiff", "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, ScanSize);
                tiff.SetField(TiffTag.IMAGELENGTH, ScanSize);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 16);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.ROWSPERSTRIP, ScanSize);
                tiff.SetField(TiffTag.SOFTWARE, "Velox");
                tiff.SetField(TiffTag.IMAGEDESCRIPTION, metadata.ToString(SaveOptions.DisableFormatting));
                byte[] row = new byte[ScanSize * 2];
                for (int y = 0; y < ScanSize; y++)
                {
                    for (int x = 0; x < ScanSize; x++)
                    {
                        ushort value = (ushort)pixel(x, y);
                        row[2 * x] = (byte)value;
                        row[2 * x + 1] = (byte)(value >> 8);
                    }
                    tiff.WriteScanline(row, y);
                }
            }
        }

        private static void CheckRunning()
        {
            if (Environment.GetEnvironmentVariable("VELOX_OFFLINE") == "1")
            {
                throw new COMException("Velox is not running", unchecked((int)0x800706BA));
            }
        }
    }
}
