// Stand-in for the host SDK's test kit: the interface tests that a plug-in's fixtures inherit, each checking through
// IFenvaza what its name says. The health check tests play Velox closed with VELOX_OFFLINE=1 (see stubs/ExternalControlLib).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Interface.HealthCheck;
using NUnit.Framework;

namespace Fenvaza.Interface
{
    public abstract class IFenvazaTests : FenvazaTestBase
    {
        [Test]
        public virtual void CreateNewDataSet()
        {
            IDataset dataset = fenvaza.CreateDataset("");
            Assert.AreNotEqual(Guid.Empty, dataset.Id);
            Assert.AreNotEqual(dataset.Id, fenvaza.CreateDataset("").Id);
        }

        [Test]
        public virtual void DatasetStateAfterCreation()
        {
            IDataset dataset = fenvaza.CreateDataset("");
            Assert.AreEqual(SetupState.NotSetup, dataset.State);
            Assert.IsTrue(dataset.CanSetup);
            Assert.IsFalse(dataset.CanAcquire);
            Assert.IsEmpty(dataset.Results.ImageResultsByChannelId);
        }

        [Test]
        public virtual void GetExistingDataSet()
        {
            IDataset dataset = fenvaza.CreateDataset("");
            Assert.AreSame(dataset, fenvaza.GetDataset(dataset.Id, ""));
            Assert.IsNull(fenvaza.GetDataset(Guid.NewGuid(), ""));
        }
    }
}

namespace Fenvaza.Interface.About
{
    public abstract class IAboutTests : FenvazaTestBase
    {
        [Test]
        public virtual void FenvazaIsConnectedAndAboutInformationIsAvailable()
        {
            WaitForStatus(HealthStatus.Ok);
            IAbout about = fenvaza.About;
            Assert.AreNotEqual(Guid.Empty, about.Id);
            Assert.IsNotNull(about.FenvazaVersion);
            Assert.IsNotNull(about.ApplicationVersion);
            Assert.IsNotEmpty(about.FenvazaName);
            Assert.IsNotEmpty(about.ApplicationName);
            CollectionAssert.Contains(about.DetectorModels, about.SelectedDetector);
        }
    }
}

namespace Fenvaza.Interface.HealthCheck
{
    public abstract class IHealthCheckTests : FenvazaTestBase
    {
        [Test]
        public virtual void HealthCheckIsOkWhileTheApplicationRuns()
        {
            WaitForStatus(HealthStatus.Ok);
            Assert.IsEmpty(fenvaza.HealthCheck.Hint);
        }

        [Test]
        public virtual void HealthCheckHasNoConnectionWhileTheApplicationIsClosed()
        {
            Environment.SetEnvironmentVariable("VELOX_OFFLINE", "1");
            try
            {
                var hinted = new System.Threading.ManualResetEvent(false);
                fenvaza.HealthCheck.HintChanged += (sender, args) => hinted.Set();
                Assert.IsTrue(hinted.WaitOne(TimeSpan.FromSeconds(10)), "no poll");
                Assert.AreEqual(HealthStatus.NoConnection, fenvaza.HealthCheck.Status);
                Assert.IsNotEmpty(fenvaza.HealthCheck.Hint);
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELOX_OFFLINE", null);
            }
        }

        [Test]
        public virtual void HealthCheckReportsErrorWhenTheApplicationGoesAwayAndRecovers()
        {
            WaitForStatus(HealthStatus.Ok);
            Environment.SetEnvironmentVariable("VELOX_OFFLINE", "1");
            try
            {
                WaitForStatus(HealthStatus.Error);
                Assert.IsNotEmpty(fenvaza.HealthCheck.Hint);
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELOX_OFFLINE", null);
            }
            WaitForStatus(HealthStatus.Ok);
        }
    }
}

namespace Fenvaza.Interface.Dataset
{
    public abstract class IDatasetTests : FenvazaTestBase
    {
    }
}

namespace Fenvaza.Interface.Dataset.AcquisitionReporter
{
    public abstract class IAcquisitionReporterTests : FenvazaTestBase
    {
        [Test]
        public virtual void DefaultAcquisitionStateIsIdle()
        {
            Assert.AreEqual(AcquisitionState.Ready, fenvaza.CreateDataset("").AcquisitionReporter.AcquisitionState);
        }

        [Test]
        public virtual void EstimatedTimeIsNotNullOrZero()
        {
            Assert.Greater(CreateSetUpDataset().AcquisitionReporter.EstimatedTime, TimeSpan.Zero);
        }

        [Test]
        public virtual void EstimatedTimeLeftIsNotNullOrZero()
        {
            IDataset dataset = CreateSetUpDataset();
            IAcquisitionReporter reporter = dataset.AcquisitionReporter;
            var timesLeft = new List<TimeSpan>();
            reporter.EstimatedTimeLeftChanged += (sender, args) => timesLeft.Add(reporter.EstimatedTimeLeft);

            dataset.Acquire(new StagePosition(1, 2, 3));

            Assert.That(timesLeft.Any(left => left > TimeSpan.Zero && left < reporter.EstimatedTime), "no progress in " + string.Join(", ", timesLeft));
            Assert.AreEqual(TimeSpan.Zero, reporter.EstimatedTimeLeft);
            Assert.AreEqual(AcquisitionState.Ready, reporter.AcquisitionState);
        }
    }
}

namespace Fenvaza.Interface.Dataset.Results
{
    public abstract class IResultsTests : FenvazaTestBase
    {
        [Test]
        public virtual void AcquiredResultsAgreeWithTheirChannels()
        {
            IDataset dataset = CreateSetUpDataset();
            List<Guid> ids = dataset.Acquire(new StagePosition(10, 20, 5));
            IResults results = dataset.Results;

            Assert.IsNotEmpty(ids);
            CollectionAssert.AreEquivalent(results.ChannelList, results.ChannelMetadaByChannelId.Keys);
            CollectionAssert.IsSubsetOf(results.ImageResultsByChannelId.Keys, results.ChannelList);
            CollectionAssert.AreEquivalent(ids, results.ImageResultsByChannelId.Values.SelectMany(list => list).Select(result => result.Id));
            var groups = results.ChannelGroupList.Select(group => (Guid?)group.Guid).ToList();
            foreach (IChannelMetadata channel in results.ChannelMetadaByChannelId.Values.Where(channel => channel.ChannelGroupGuid != null))
            {
                CollectionAssert.Contains(groups, channel.ChannelGroupGuid, channel.Name);
            }
        }
    }

    public abstract class IImageResultTests : FenvazaTestBase
    {
        [Test]
        public virtual void EachAcquiredImageResultIsFound()
        {
            IDataset dataset = CreateSetUpDataset();
            foreach (Guid id in dataset.Acquire(new StagePosition(10, 20, 5)))
            {
                IImageResult result = dataset.Results.GetImageResult(id);
                Assert.IsNotNull(result);
                Assert.IsTrue(File.Exists(result.ImagePath), result.ImagePath);
                Assert.IsNotEmpty(result.Metadata);
                CollectionAssert.Contains(dataset.Results.ChannelList, result.ChannelId);
            }
        }
    }
}
