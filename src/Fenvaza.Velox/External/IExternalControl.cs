/*
 * Contract for external acquisitions: connect, start, stop, abort and finalize, query time, state,
 * control state and resolution, and subscribe to setup, termination, finish and progress events.
 * Each event's args carry the userdata given to Start, so subscribers can match callbacks to their
 * own request.
 */
using System;
using ExternalControlLib;
using Fenvaza.Interface.Dataset;

namespace Fenvaza.Velox.External
{
    public interface IExternalControl
    {
        void Connect();

        void Disconnect();

        bool IsConnected();

        bool Start(string experimentPath, string experimentName, QuantificationMode quantificationModes, double x, double y, double z, object userdata);

        void Stop();

        void Abort();

        void FinalizeExperiment();

        double GetAcquisitionTime();

        AcquisitionState GetAcquisitionState();

        ControlState GetControlState();

        uint[] GetResolution();

        bool IsAcquiring();

        bool IsCurrentDatasetAcquiring(IDataset dataset);

        void Setup(Guid datasetId);

        event EventHandler<Guid> SetupStateChanged;

        event EventHandler<TerminatedEventArgs> Terminated;

        event EventHandler<FinishedEventArgs> Finished;

        event EventHandler<UpdateEventArgs> Update;
    }
}
