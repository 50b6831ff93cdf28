/*
 * Saves the current dataset list to the history XML file and rebuilds datasets from it later,
 * using DataContractSerializer. SaveState wraps the datasets in a DataHistory and hands it to
 * SaveData; LoadState reads a DataHistory through LoadData and turns each SavableDataSet into a
 * Dataset. Neither public method lets an exception escape: a failed save is logged as an error,
 * and a failed load is logged as a warning and returns whatever was built so far. Both private
 * methods switch the thread to the invariant culture while serializing and restore the earlier
 * culture in a finally block.
 */
using Fenvaza.Velox.FenvazaModel.DatasetModel;
using System.IO;

using Fenvaza.Velox.VeloxSettings;
using Fenvaza.Velox.FenvazaModel.LoggerModel;
using System;
using System.Xml;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;

namespace Fenvaza.Velox.HistoryTracking
{
    public static class HistoryManager
    {
        /// <summary>
        /// Recomputed on every access from the configured data directory, so it follows later
        /// changes to that setting.
        /// </summary>
        public static string ImagePath => Path.Combine(Settings.DataDirectory, "ImageData");

        public static void SaveState(List<IDataset> datasets)
        {
            try
            {
                DataHistory dataHistory = new DataHistory(datasets);
                SaveData(dataHistory);
            }
            catch (Exception e)
            {
                // Failures are logged rather than rethrown, so the caller cannot tell whether the
                // file was written.
                Log.Error("Error saving data sets information.", e);
            }
        }

        public static List<Dataset> LoadState()
        {
            List<Dataset> datasets = new List<Dataset>();
            try
            {
                // When there is no history file, an empty list is returned and nothing is logged.
                if (File.Exists(Settings.HistoryDataFile))
                {
                    // LoadData returns null when the file does not hold a DataHistory; reading
                    // DataSets then throws, and the catch below turns that into an empty result.
                    DataHistory data = LoadData();
                    foreach (SavableDataSet sds in data.DataSets)
                    {
                        datasets.Add(new Dataset(sds));
                    }
                }
            }
            catch (Exception e)
            {
                // Datasets converted before the failure stay in the returned list, so the result
                // may be partial.
                Log.Warn("Error loading previous data sets information.", e);
            }
            return datasets;
        }

        private static void SaveData(DataHistory data)
        {
            // save current culture and set it to invariant (for double conversions)
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            // Thread culture is process state shared with other code, so the finally block below
            // must always put it back.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {

                string directory = Path.GetDirectoryName(Settings.HistoryDataFile);
                // GetDirectoryName gives null for a root path, and this stops the save before any
                // file is touched.
                if (directory == null)
                {
                    throw new InvalidOperationException("history file directory is null");
                }

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // The old file is deleted first because FileMode.OpenOrCreate does not truncate,
                // so a shorter document would leave trailing bytes of the previous one.
                if (File.Exists(Settings.HistoryDataFile))
                {
                    File.Delete(Settings.HistoryDataFile);
                }

                //https://msdn.microsoft.com/en-us/library/ms733694(v=vs.110).aspx
                DataContractSerializer ser = new DataContractSerializer(data.GetType());
                using (FileStream stream = new FileStream(Settings.HistoryDataFile, FileMode.OpenOrCreate))
                using (XmlWriter writer = XmlWriter.Create(stream))
                {
                    ser.WriteObject(writer, data);
                }
            }
            catch (Exception e)
            {
                // The exception goes on to SaveState, after the finally block has restored the
                // culture.
                throw e;
            }
            finally
            {
                // restore original culture
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        private static DataHistory LoadData()
        {
            // save current culture and set it to invariant (for double conversions)
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
                DataContractSerializer ser = new DataContractSerializer(typeof(DataHistory));
                using (Stream stream = new FileStream(Settings.HistoryDataFile, FileMode.Open))
                {
                    // The reader uses default-constructed quotas, so the document is read within
                    // those limits.
                    XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
                    // Checks that the first element matches the DataHistory contract root; any
                    // other root makes the method return null instead of throwing.
                    if (!ser.IsStartObject(reader))
                    {
                        return null;
                    }
                    object readObject = ser.ReadObject(reader);
                    if (readObject is DataHistory data)
                    {
                        return data;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // restore original culture
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }
    }
}
