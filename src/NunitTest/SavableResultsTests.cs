/*
 * Checks that Results survives a DataContractSerializer round trip through SavableResults. One
 * channel is added, wrapped, written to XML in a MemoryStream, read back, and rebuilt into a new
 * Results that must hold equal channels, groups and channel metadata. Both helpers switch the
 * thread to the invariant culture while they run and restore the previous culture in finally, so
 * culture-specific number formats do not get into the XML.
 */
using Fenvaza.Velox.FenvazaModel.ResultsModel;
using NUnit.Framework;
using System.Threading;
using System.Xml;
using System.Runtime.Serialization;
using System.IO;
using System;

namespace Fenvaza.Velox.HistoryTracking
{
    [TestFixture]
    public class SavableResultsTests
    {
        [Test]
        public void SerializeDeserialize()
        {
            var results = new Results();
            var channelId = Guid.NewGuid();
            var channel = new Fenvaza.Velox.FenvazaModel.DatasetModel.ChannelMetadata() { ChannelGroupGuid = Guid.NewGuid(), Color = System.Drawing.Color.Blue, IsAdditive = true, Name = "TestChannel", Metadata = new System.Collections.Generic.Dictionary<string, object> { { "Element", "Au" } } };
            results.AddChannel(channelId, channel);
            var savable = new SavableResults(results);
            var stream = Serialize(savable);
            // Writing leaves the stream position at the end; rewinding is needed for the reader to
            // see the data.
            stream.Seek(0, SeekOrigin.Begin);
            var deserialized = Deserialize<SavableResults>(stream);
            var after = new Results(deserialized);
            Assert.AreEqual(results.ChannelGroupList, after.ChannelGroupList);
            Assert.AreEqual(results.ChannelList, after.ChannelList);
            // The channel must compare equal and give the same hash code after the trip, so
            // equality cannot depend on reference identity.
            Assert.AreEqual(channel, after.ChannelMetadaByChannelId[channelId]);
            Assert.AreEqual(channel.GetHashCode(), after.ChannelMetadaByChannelId[channelId].GetHashCode());
        }

        private T Deserialize<T>(MemoryStream stream) where T : class
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                var deserializer = new DataContractSerializer(typeof(T));
                var reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
                // Returns null when the XML does not start with the expected root element, instead
                // of letting ReadObject throw.
                if (!deserializer.IsStartObject(reader))
                {
                    return null;
                }
                var obj = deserializer.ReadObject(reader);
                // The as cast gives null if the object read is not a T.
                return (obj as T);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static MemoryStream Serialize<T>(T data) where T : class
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            var mem = new MemoryStream();
            try
            {
                DataContractSerializer s1 = new DataContractSerializer(data.GetType());
                // Disposing the writer flushes the XML into the stream. The stream itself stays
                // open so the caller can read it.
                using (XmlWriter writer = XmlWriter.Create(mem))
                {
                    s1.WriteObject(writer, data);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            return mem;
        }
    }
}
