/*
 * Runs tests inherited from IApplicationLoggerTests; NUnit passes the fixture argument
 * "Fenvaza.Velox.dll" to the base constructor as the implementation path.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface.v1.ApplicationLogger;
using NUnit.Framework;

namespace Fenvaza.Velox.FenvazaModel.LoggerModel
{
    [TestFixture("Fenvaza.Velox.dll"), ManualTest]
    public class ApplicationLoggerTests : IApplicationLoggerTests
    {
        public ApplicationLoggerTests(string fenvazaImplementationPath) : base(fenvazaImplementationPath)
        {
        }
    }
}
