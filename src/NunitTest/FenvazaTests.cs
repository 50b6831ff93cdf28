/*
 * Tests Fenvaza-level behaviour: dataset creation and lookup, Reset, and restoring datasets and
 * results from saved history after Dispose. It also checks that a disposed instance stops polling,
 * that history is saved when disconnecting fails, and that log messages reach every host logger.
 * Several tests build a second Fenvaza next to the base fixture's instance and dispose it in a
 * using block. The shared ExternalControlHolder connection is disconnected and reconnected between
 * the two.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Velox.External;
using Rhino.Mocks;

namespace Fenvaza.Velox.FenvazaModel
{
    [TestFixture]
    [ManualTest]
    public class FenvazaTests : IFenvazaTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(applicationLoggerStub);
        }

        #region FenvazaBasic

        [Test]
        [ManualTest]
        public override void CreateNewDataSet()
        {
            base.CreateNewDataSet();
        }

        [Test]
        [ManualTest]
        public override void DatasetStateAfterCreation()
        {
            base.DatasetStateAfterCreation();
        }

        [Test]
        [ManualTest]
        public override void GetExistingDataSet()
        {
            base.GetExistingDataSet();
        }

        #endregion

        [Test]
        public void ResetRemovesAllDatasetsAndTemplatesAreNotSupported()
        {
            var dataset = this.fenvaza.CreateDataset("");
            // Creating a dataset from an existing dataset's id must throw NotSupportedException.
            Assert.Throws<NotSupportedException>(() => this.fenvaza.CreateDataset(dataset.Id, ""));
            // After Reset, looking up the earlier id returns null instead of throwing.
            this.fenvaza.Reset();
            Assert.IsNull(this.fenvaza.GetDataset(dataset.Id, ""));
        }

        [Test]
        public void DisposedPluginIsRestoredFromHistory()
        {
            var dataset = CreateSetUpDataset();
            // Acquiring before Dispose gives the history results and image ids that the new
            // instance must restore.
            var ids = dataset.Acquire(new StagePosition(10, 20, 5));
            this.fenvaza.Dispose();

            using (var restored = new Fenvaza(applicationLoggerStub))
            {
                var again = restored.GetDataset(dataset.Id, "");
                Assert.IsNotNull(again);
                Assert.AreEqual(dataset.CanAcquireHint, again.CanAcquireHint);
                Assert.AreEqual(dataset.SetupHint, again.SetupHint);
                // The restored dataset must come back Ready, whatever state the original was in
                // when disposed.
                Assert.AreEqual(AcquisitionState.Ready, again.AcquisitionReporter.AcquisitionState);
                Assert.AreEqual(dataset.AcquisitionReporter.EstimatedTime, again.AcquisitionReporter.EstimatedTime);
                CollectionAssert.AreEqual(dataset.Results.ChannelList, again.Results.ChannelList);
                // Channel groups are compared by Guid only.
                CollectionAssert.AreEqual(dataset.Results.ChannelGroupList.Select(group => group.Guid), again.Results.ChannelGroupList.Select(group => group.Guid));
                foreach (var channel in dataset.Results.ChannelMetadaByChannelId)
                {
                    var restoredChannel = again.Results.ChannelMetadaByChannelId[channel.Key];
                    // Colours are compared by ToArgb, so only the numeric ARGB value counts.
                    // System.Drawing.Color equality also weighs whether a colour is a named known
                    // colour.
                    Assert.AreEqual(channel.Value.Color.ToArgb(), restoredChannel.Color.ToArgb());
                    Assert.AreEqual(channel.Value.ChannelGroupGuid, restoredChannel.ChannelGroupGuid);
                    // AreEquivalent ignores order, so metadata entries only need the same
                    // key/value pairs.
                    CollectionAssert.AreEquivalent(channel.Value.Metadata, restoredChannel.Metadata);
                }
                foreach (var id in ids)
                {
                    var result = dataset.Results.GetImageResult(id);
                    var restoredResult = again.Results.GetImageResult(id);
                    Assert.AreEqual(result.ImagePath, restoredResult.ImagePath);
                    Assert.AreEqual(result.AcquisitionParameters.X, restoredResult.AcquisitionParameters.X);
                    CollectionAssert.AreEquivalent(result.Metadata, restoredResult.Metadata);
                    CollectionAssert.AreEqual(result.ExtraFiles.Select(file => file.File), restoredResult.ExtraFiles.Select(file => file.File));
                }
            }
        }

        [Test]
        public void DisposedPluginStopsPollingAndLeavesVeloxToTheNextOne()
        {
            var dataset = CreateSetUpDataset();
            this.fenvaza.Dispose();
            // Waits 2500 ms to give any leftover polling a chance to reconnect; the connection
            // must still be down afterwards.
            Thread.Sleep(2500);
            Assert.IsFalse(ExternalControlHolder.Current.IsConnected(), "the disposed plug-in reconnected");

            // The test reconnects itself because the disposed instance must not. The new
            // instance's acquisition then has 20000 ms to receive Velox's events.
            ExternalControlHolder.Current.Connect();
            using (var restored = new Fenvaza(applicationLoggerStub))
            {
                var acquiring = Task.Run(() => restored.GetDataset(dataset.Id, "").Acquire(new StagePosition(1, 2, 3)));
                Assert.IsTrue(acquiring.Wait(20000), "the disposed plug-in took Velox's events");
                Assert.IsNotEmpty(acquiring.Result);
            }
        }

        [Test]
        public void DisposeSavesHistoryWhenVeloxIsGone()
        {
            var dataset = this.fenvaza.CreateDataset("");
            // Wraps a Rhino Mocks stub in a Castle proxy whose interceptor makes Disconnect throw
            // a COMException. Dispose must still write the history that the next instance reads.
            ExternalControlHolder.SetExternalControl(new ProxyGenerator().CreateInterfaceProxyWithTarget(MockRepository.GenerateStub<IExternalControl>(), new DisconnectFails()));
            this.fenvaza.Dispose();

            using (var restored = new Fenvaza(applicationLoggerStub))
            {
                Assert.IsNotNull(restored.GetDataset(dataset.Id, ""));
            }
        }

        private class DisconnectFails : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                // Matches by method name through nameof, so only Disconnect throws.
                if (invocation.Method.Name == nameof(IExternalControl.Disconnect))
                {
                    throw new COMException("The RPC server is unavailable.");
                }
                // Every other call is passed through to the wrapped stub.
                invocation.Proceed();
            }
        }

        [Test]
        public void LogReachesEveryHostLogger()
        {
            var logger = new RecordingLogger();
            // The second instance gets its own recording logger. Each instance then creates one
            // dataset.
            using (var second = new Fenvaza(logger))
            {
                var dataset = second.CreateDataset("");
                this.fenvaza.CreateDataset("");
                Assert.Contains($"Fenvaza.Velox: Creating new dataset with id={dataset.Id}", logger.Messages);
                // Two matching messages mean the dataset created on the fixture's instance was
                // also logged to the second instance's logger.
                Assert.AreEqual(2, logger.Messages.Count(message => message.Contains("Creating new dataset")));
            }
        }

        private class RecordingLogger : IApplicationLogger
        {
            public List<string> Messages { get; } = new List<string>();
            /// <summary>
            /// Records messages as "originator: message", the form the assert above searches for;
            /// exceptions are not recorded.
            /// </summary>
            public void LogInfo(string message, string originator) => Messages.Add($"{originator}: {message}");
            public void LogWarn(string message, Exception exception, string originator) => Messages.Add($"{originator}: {message}");
            public void LogError(string message, Exception exception, string originator) => Messages.Add($"{originator}: {message}");
        }
    }
}
