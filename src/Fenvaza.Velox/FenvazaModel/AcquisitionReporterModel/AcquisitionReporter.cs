/*
 * Holds the progress of one acquisition: its state, total and remaining estimated time, and a
 * description. It raises a separate change event on every assignment, even when the value is
 * unchanged. A run calls Start to enter Acquiring, then Update with a progress fraction to
 * recompute the remaining time from EstimatedTime, and finally Finished or Terminated. Both of
 * those zero the remaining time and set the state back to Ready. A second constructor restores all
 * four values from a saved snapshot.
 */
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Velox.HistoryTracking;
using System;

namespace Fenvaza.Velox.FenvazaModel.AcquisitionReporterModel
{
    public class AcquisitionReporter : IAcquisitionReporter
    {
        private AcquisitionState acquisitionState;
        private TimeSpan estimatedTime;
        private TimeSpan estimatedTimeLeft;
        private string description;

        public event EventHandler StateChanged;
        public event EventHandler EstimatedTimeChanged;
        public event EventHandler EstimatedTimeLeftChanged;
        public event EventHandler DescriptionChanged;

        public AcquisitionState AcquisitionState
        {
            get => acquisitionState;
            set
            {
                acquisitionState = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TimeSpan EstimatedTime
        {
            get => estimatedTime;
            set
            {
                estimatedTime = value;
                EstimatedTimeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TimeSpan EstimatedTimeLeft
        {
            get => estimatedTimeLeft;
            set
            {
                estimatedTimeLeft = value;
                EstimatedTimeLeftChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Description
        {
            get => description;
            set
            {
                description = value;
                DescriptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the state field directly, so no StateChanged fires for it. The time setters do
        /// raise their events, but inside a constructor nothing can have subscribed yet.
        /// </summary>
        public AcquisitionReporter()
        {
            acquisitionState = AcquisitionState.Ready;
            EstimatedTime = TimeSpan.Zero;
            EstimatedTimeLeft = TimeSpan.Zero;
            this.description = "";
        }

        /// <summary>
        /// Assigns through the public setters, so each restored value raises its own change event.
        /// </summary>
        public AcquisitionReporter(SavableAcquisitionReporter savedReporter)
        {
            this.AcquisitionState = savedReporter.AcquisitionState;
            this.EstimatedTime = savedReporter.EstimatedTime;
            this.EstimatedTimeLeft = savedReporter.EstimatedTimeLeft;
            this.Description = savedReporter.Description;
        }

        /// <summary>
        /// Start tracking/reporting an Acquisition operation.
        /// </summary>
        public void Start()
        {
            AcquisitionState = AcquisitionState.Acquiring;
        }

        /// <summary>
        /// Updates the time left in the acquisition. Should be called after EstimatedTime is set.
        /// </summary>
        /// <param name="progressFraction">Progress of acquisition where 0 means acquisition has not started and 1 means acquisition is finished with no time left</param>
        public void Update(double progressFraction)
        {
            // Remaining time is the total minus the completed share. With EstimatedTime at 60 s
            // and a fraction of 0.25, 60000 × 0.25 = 15000 ms, leaving 45 s. The fraction is not
            // clamped, so values above 1 give a negative remaining time.
            EstimatedTimeLeft = estimatedTime - TimeSpan.FromMilliseconds(estimatedTime.TotalMilliseconds * progressFraction);
        }

        /// <summary>
        /// Mark the Acquisition as finished.
        /// </summary>
        public void Finished()
        {
            EstimatedTimeLeft = TimeSpan.Zero;
            AcquisitionState = AcquisitionState.Ready;
        }

        /// <summary>
        /// Mark the Acquisition as terminated due to error.
        /// </summary>
        public void Terminated()
        {
            EstimatedTimeLeft = TimeSpan.Zero;
            AcquisitionState = AcquisitionState.Ready;
        }
    }
}
