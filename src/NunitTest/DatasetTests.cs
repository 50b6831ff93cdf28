using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using NUnit.Framework;
using Fenvaza.Interface.Dataset;
using Fenvaza.Velox.External;
using Fenvaza.Velox.DialogManager;
using Rhino.Mocks;

namespace Fenvaza.Velox.FenvazaModel.DatasetModel
{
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
            ExternalControlHolder.SetExternalControl(externalControlMock);
            var dataset1 = this.fenvaza.CreateDataset("");
            var dataset2 = this.fenvaza.CreateDataset("");
            var dataset3 = this.fenvaza.CreateDataset("");

            Assert.IsFalse(dataset1.CanAcquire, "dataset 1 initially can acquire when it shouldn't be able to yet.");
            Assert.IsFalse(dataset2.CanAcquire, "dataset 2 initially can acquire when it shouldn't be able to yet.");
            Assert.IsFalse(dataset3.CanAcquire, "dataset 3 initially can acquire when it shouldn't be able to yet.");

            dataset1.Setup();
            Assert.IsTrue(dataset1.CanAcquire, "dataset 1 not able to acquire even though setup was ran. It should be able to");
            Assert.IsTrue(dataset2.CanAcquire, "dataset 2 not able to acquire even though dataset 1 was setup. This should be reflected is this dataset too.");
            Assert.IsTrue(dataset3.CanAcquire, "dataset 3 not able to acquire even though dataset 1 was setup. This should be reflected is this dataset too.");
        }
    }
}
