/*
 * Exercises datasets of a live Fenvaza: shared setup across datasets, stopping one acquisition
 * while another dataset is idle, recovery after a failed acquisition start, and rejection of an
 * acquisition with no quantification mode. Datasets come from the base fixture's fenvaza and
 * CreateSetUpDataset helper. Two tests change process-wide state (an environment variable and the
 * static quantification setting) and restore it in finally blocks, so later tests see the original
 * values.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using NUnit.Framework;
using System;
using Fenvaza.Interface.Dataset;
using Fenvaza.Velox.External;
using Fenvaza.Velox.DialogManager;
using Rhino.Mocks;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Exceptions;
using Fenvaza.Velox.VeloxSettings;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Fenvaza.Velox.FenvazaModel.DatasetModel
{
    /// <summary>
    /// Putting the category on the fixture tags every test in the class as Manual, including those
    /// without their own attribute.
    /// </summary>
    [TestFixture, ManualTest]
    public class DatasetTests : IDatasetTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(this.applicationLoggerStub);
        }

        [Test]
        public void SetupSpansAllDataSets()
        {
            var externalControlMock = MockRepository.GenerateStub<IExternalControl>();
            // Replaces the shared external control with a Rhino Mocks stub before any dataset
            // exists, so all three datasets below use the stub.
            ExternalControlHolder.SetExternalControl(externalControlMock);
            var dataset1 = this.fenvaza.CreateDataset("");
            var dataset2 = this.fenvaza.CreateDataset("");
            var dataset3 = this.fenvaza.CreateDataset("");

            Assert.IsFalse(dataset1.CanAcquire, "dataset 1 initially can acquire when it shouldn't be able to yet.");
            Assert.IsFalse(dataset2.CanAcquire, "dataset 2 initially can acquire when it shouldn't be able to yet.");
            Assert.IsFalse(dataset3.CanAcquire, "dataset 3 initially can acquire when it shouldn't be able to yet.");

            // Only the first dataset is set up; all three asserts require the setup state to be
            // shared across every dataset of this Fenvaza.
            dataset1.Setup();
            Assert.IsTrue(dataset1.CanAcquire, "dataset 1 not able to acquire even though setup was ran. It should be able to");
            Assert.IsTrue(dataset2.CanAcquire, "dataset 2 not able to acquire even though dataset 1 was setup. This should be reflected is this dataset too.");
            Assert.IsTrue(dataset3.CanAcquire, "dataset 3 not able to acquire even though dataset 1 was setup. This should be reflected is this dataset too.");
        }

        [Test]
        public void StopAbortsTheAcquisitionOfItsDatasetOnly()
        {
            var dataset = CreateSetUpDataset();
            var other = this.fenvaza.CreateDataset("");
            // The acquisition runs on a pool thread. The first EstimatedTimeLeftChanged event
            // proves it is under way before any Stop is sent, and the wait gives up after 10000
            // ms.
            var progressed = new ManualResetEvent(false);
            dataset.AcquisitionReporter.EstimatedTimeLeftChanged += (sender, args) => progressed.Set();
            var acquiring = Task.Run(() => dataset.Acquire(new StagePosition(1, 2, 3)));
            Assert.IsTrue(progressed.WaitOne(10000), "no progress");

            // Stop and Setup on the idle dataset must not touch the running one. The idle dataset
            // also stays NotSetup while the other dataset acquires.
            other.Stop();
            other.Setup();
            Assert.AreEqual(SetupState.NotSetup, other.State);
            Assert.AreEqual(AcquisitionState.Acquiring, dataset.AcquisitionReporter.AcquisitionState);
            dataset.Stop();

            // Task.Wait wraps the acquisition's exception in an AggregateException; InnerException
            // is the ExternalException that Acquire threw.
            var error = Assert.Throws<AggregateException>(() => acquiring.Wait()).InnerException;
            Assert.IsInstanceOf<ExternalException>(error);
            Assert.AreEqual("Acquisition aborted", error.Message);
            Assert.AreEqual(AcquisitionState.Aborted, dataset.AcquisitionReporter.AcquisitionState);
            Assert.AreEqual(TimeSpan.Zero, dataset.AcquisitionReporter.EstimatedTimeLeft);
            StringAssert.Contains("aborted", dataset.CanAcquireHint);
            Assert.IsTrue(dataset.CanSetup);
            Assert.IsEmpty(dataset.Results.ChannelList);
        }

        [Test]
        public void AcquireAfterAFailedStartWaitsForItsResults()
        {
            var dataset = CreateSetUpDataset();
            // With VELOX_OFFLINE set to "1", Acquire must fail with a FenvazaException. The
            // finally block removes the variable (null deletes it) even if the assert fails.
            Environment.SetEnvironmentVariable("VELOX_OFFLINE", "1");
            try
            {
                Assert.Throws<FenvazaException>(() => dataset.Acquire(new StagePosition(1, 2, 3)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELOX_OFFLINE", null);
            }
            // Reconnects and acquires again on the same dataset. The call must wait for and return
            // results instead of failing from the earlier attempt.
            ExternalControlHolder.Current.Connect();
            Assert.IsNotEmpty(dataset.Acquire(new StagePosition(1, 2, 3)));
        }

        [Test]
        public void AcquireWithoutQuantificationModeFailsBeforeVeloxStarts()
        {
            var dataset = CreateSetUpDataset();
            // Saves the static mode so the finally block can restore it. Without that,
            // QuantificationMode.None would leak into later tests.
            var modes = Settings.QuantificationMode;
            Settings.QuantificationMode = QuantificationMode.None;
            try
            {
                Assert.Throws<FenvazaException>(() => dataset.Acquire(new StagePosition(1, 2, 3)));
            }
            finally
            {
                Settings.QuantificationMode = modes;
            }
            // The failure must happen before any acquisition starts, leaving the dataset Ready and
            // able to set up again.
            Assert.IsFalse(ExternalControlHolder.Current.IsAcquiring());
            Assert.IsTrue(dataset.CanSetup);
            Assert.AreEqual(AcquisitionState.Ready, dataset.AcquisitionReporter.AcquisitionState);
        }
    }
}
