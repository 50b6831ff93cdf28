// Stand-in for the host SDK's test kit: the base of its interface tests. Each test's plug-in is created on a thread
// of its own whose WPF dispatcher is pumped for the whole test, as the host's UI thread would be; the thread ends
// with the test, so an earlier test's plug-in is never polled again.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.HealthCheck;
using NUnit.Framework;
using Rhino.Mocks;

namespace Fenvaza.Interface
{
    public abstract partial class FenvazaTestBase
    {
        protected IApplicationLogger applicationLoggerStub;
        protected IFenvaza fenvaza;
        private Thread uiThread;
        private Dispatcher dispatcher;
        private DispatcherFrame pumping;

        protected abstract IFenvaza CreateFenvaza();

        // Lets the plug-in's own tests start each test from a fresh state.
        partial void StartFresh();

        [SetUp]
        public void CreateFenvazaOnItsOwnThread()
        {
            StartFresh();
            applicationLoggerStub = MockRepository.GenerateStub<IApplicationLogger>();
            var created = new ManualResetEvent(false);
            uiThread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                pumping = new DispatcherFrame();
                fenvaza = CreateFenvaza();
                created.Set();
                Dispatcher.PushFrame(pumping);
            }) { IsBackground = true };
            uiThread.Start();
            created.WaitOne();
        }

        [TearDown]
        public void DisposeFenvaza()
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => pumping.Continue = false));
            uiThread.Join();
            fenvaza.Dispose();
        }

        protected void WaitForStatus(HealthStatus status)
        {
            DateTime deadline = DateTime.Now.AddSeconds(20);
            while (fenvaza.HealthCheck.Status != status && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }
            Assert.AreEqual(status, fenvaza.HealthCheck.Status, fenvaza.HealthCheck.Hint);
        }

        protected IDataset CreateSetUpDataset()
        {
            WaitForStatus(HealthStatus.Ok);
            IDataset dataset = fenvaza.CreateDataset("");
            dataset.Setup();
            return dataset;
        }

        protected class StagePosition : IAcquisitionParameters
        {
            public StagePosition(int x, int y, int z)
            {
                X = x;
                Y = y;
                Z = z;
            }

            public int X { get; }
            public int Y { get; }
            public int Z { get; }
            public List<string> InputImageFiles { get; } = new List<string>();
        }
    }
}
