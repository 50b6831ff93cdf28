/*
 * Runs the shared About test suite against a Fenvaza built with the base fixture's logger stub.
 * The override only re-declares the inherited check so it can carry the Manual category.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using Fenvaza.Interface.About;
using NUnit.Framework;

namespace Fenvaza.Velox.FenvazaModel.AboutModel
{
    [TestFixture]
    public class AboutTests : IAboutTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(this.applicationLoggerStub);
        }
        
        [Test]
        [ManualTest]
        public override void FenvazaIsConnectedAndAboutInformationIsAvailable()
        {
            base.FenvazaIsConnectedAndAboutInformationIsAvailable();
        }
    }
}
