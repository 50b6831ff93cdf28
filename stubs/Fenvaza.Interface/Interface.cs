// Stand-in for the host application's SDK: the Fenvaza.Interface types and members that the plug-in uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using Fenvaza.Interface.About;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Interface.HealthCheck;

namespace Fenvaza.Interface
{
    public interface IFenvaza : IDisposable
    {
        bool IsQueuingSupported { get; }
        bool HasDatasetParameters { get; }
        bool IsDatasetCloningSupported { get; }
        IHealthCheck HealthCheck { get; }
        IAbout About { get; }
        IDataset CreateDataset(string workspace);
        IDataset CreateDataset(Guid templateDatasetId, string workspace);
        IDataset GetDataset(Guid datasetId, string workspace);
        void Reset();
    }
}

namespace Fenvaza.Interface.About
{
    public interface IAbout
    {
        Guid Id { get; }
        Version FenvazaVersion { get; }
        Version ApplicationVersion { get; }
        string FenvazaName { get; }
        string ApplicationName { get; }
        string[] DetectorModels { get; }
        string SelectedDetector { get; }
    }
}

namespace Fenvaza.Interface.ApplicationLogger
{
    public interface IApplicationLogger
    {
        void LogInfo(string message, string originator);
        void LogWarn(string message, Exception exception, string originator);
        void LogError(string message, Exception exception, string originator);
    }
}

namespace Fenvaza.Interface.HealthCheck
{
    public enum HealthStatus
    {
        NoConnection,
        Ok,
        Error
    }

    public interface IHealthCheck
    {
        HealthStatus Status { get; }
        string Hint { get; }
        event EventHandler StatusChanged;
        event EventHandler HintChanged;
    }
}

namespace Fenvaza.Interface.Exceptions
{
    public class FenvazaException : Exception
    {
        public FenvazaException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class FenvazaConnectException : FenvazaException
    {
        public FenvazaConnectException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}

namespace Fenvaza.Interface.Dataset
{
    public enum SetupState
    {
        NotSetup,
        Successful,
        Invalid,
        Canceled
    }

    public interface IAcquisitionParameters
    {
        int X { get; }
        int Y { get; }
        int Z { get; }
        List<string> InputImageFiles { get; }
    }

    public interface IChannelMetadata
    {
        string Name { get; }
        Color Color { get; }
        bool IsAdditive { get; }
        Dictionary<string, object> Metadata { get; }
        Guid? ChannelGroupGuid { get; }
    }

    public interface ISetupResults
    {
        double? ImageHorizontalFieldWidthMeters { get; }
        bool UseSystemImageHorizontalFieldWidth { get; }
        int? ResolutionWidth { get; }
        int? ResolutionHeight { get; }
    }

    public interface IDataset
    {
        Guid Id { get; }
        string Workspace { get; }
        bool CanSetup { get; }
        string SetupHint { get; }
        SetupState State { get; }
        bool CanAcquire { get; }
        string CanAcquireHint { get; }
        bool HasAcquisitionProperties { get; }
        IAcquisitionParameters AcquisitionParameters { get; }
        IAcquisitionReporter AcquisitionReporter { get; }
        IResults Results { get; }
        IDataSetParameters Parameters { get; }
        event EventHandler CanSetupChanged;
        event EventHandler SetupHintChanged;
        event EventHandler AcquisitionParametersChanged;
        event EventHandler StateChanged;
        event EventHandler CanAcquireChanged;
        event EventHandler CanAcquireHintChanged;
        ISetupResults Setup();
        List<Guid> Acquire(IAcquisitionParameters acquisitionParameters);
        void Stop();
        void Reset();
        void StartBatchAcquisition();
        void StopBatchAcquisition();
    }
}

namespace Fenvaza.Interface.Dataset.Parameters
{
    public interface IDataSetParameters
    {
    }
}

namespace Fenvaza.Interface.Dataset.AcquisitionReporter
{
    public enum AcquisitionState
    {
        Ready,
        Acquiring,
        Going,
        Standby,
        Aborting,
        AbortFailure,
        Aborted,
        Terminated
    }

    public interface IAcquisitionReporter
    {
        AcquisitionState AcquisitionState { get; }
        TimeSpan EstimatedTime { get; }
        TimeSpan EstimatedTimeLeft { get; }
        string Description { get; }
        event EventHandler StateChanged;
        event EventHandler EstimatedTimeChanged;
        event EventHandler EstimatedTimeLeftChanged;
        event EventHandler DescriptionChanged;
    }
}

namespace Fenvaza.Interface.Dataset.Results
{
    public interface IResultFile
    {
        string Name { get; }
        string File { get; }
    }

    public interface IChannelGroup
    {
        string DisplayName { get; }
        Guid Guid { get; }
    }

    public interface IImageResult
    {
        Guid Id { get; }
        Guid ChannelId { get; }
        IAcquisitionParameters AcquisitionParameters { get; }
        string ImagePath { get; }
        Dictionary<string, object> Metadata { get; }
        string ResultHash { get; }
        List<IResultFile> ExtraFiles { get; }
    }

    public interface IResults
    {
        IEnumerable<Guid> ChannelList { get; }
        Dictionary<Guid, IEnumerable<IImageResult>> ImageResultsByChannelId { get; }
        Dictionary<Guid, IChannelMetadata> ChannelMetadaByChannelId { get; }
        IEnumerable<IChannelGroup> ChannelGroupList { get; }
        List<IResultFile> ExtraFiles { get; }
        event EventHandler ChannelListChanged;
        event EventHandler<IImageResult> ImageResultAvailable;
        IImageResult GetImageResult(Guid imageResultId);
    }
}
