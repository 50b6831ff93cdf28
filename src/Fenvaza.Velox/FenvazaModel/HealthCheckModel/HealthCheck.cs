/*
 * Polls the Velox external control every two seconds and reports the result as a HealthStatus plus
 * a hint text. When not connected, it tries to connect and sets NoConnection on a
 * FenvazaConnectException. When connected, it probes with GetControlState: success sets Ok, while
 * any exception sets Error and clears the control held by ExternalControlHolder. Both setters log
 * and raise their event on every assignment, so the poll compares before assigning Status.
 */
using System;
using System.Windows.Threading;
using Fenvaza.Interface.Exceptions;
using Fenvaza.Interface.HealthCheck;
using Fenvaza.Velox.External;
using Fenvaza.Velox.FenvazaModel.LoggerModel;

namespace Fenvaza.Velox.FenvazaModel.HealthCheckModel
{
    public class HealthCheck : IHealthCheck
    {
        private HealthStatus status;
        private string hint;

        public HealthStatus Status
        {
            get => status;
            set
            {
                status = value;
                Log.Info($"Status changed to {value}");
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler StatusChanged;

        public string Hint
        {
            get => hint;
            set
            {
                hint = value;
                Log.Info("Hint changed to " + value);
                HintChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler HintChanged;
        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so polls
        /// and the StatusChanged handlers they trigger run on that thread.
        /// </summary>
        private readonly DispatcherTimer healthPollingTimer = new DispatcherTimer();

        public HealthCheck()
        {
            healthPollingTimer.Interval = TimeSpan.FromSeconds(2);
            healthPollingTimer.Tick += HealthCheck_Poll;
            healthPollingTimer.Start();
        }

        public void Stop()
        {
            healthPollingTimer.Stop();
        }

        private void HealthCheck_Poll(object sender, EventArgs e)
        {
            if (!ExternalControlHolder.Current.IsConnected())
            {
                try
                {
                    ExternalControlHolder.Current.Connect();
                    // A successful Connect only clears the hint. Status becomes Ok on the next
                    // tick, when the GetControlState probe succeeds.
                    Hint = "";
                }
                catch (FenvazaConnectException exception)
                {
                    if (Status != HealthStatus.NoConnection)
                    {
                        Status = HealthStatus.NoConnection;
                    }

                    Log.Info($"Polling Connect exception, {exception}");
                    Hint = "Unable to connect to Velox software";
                }
            }
            else
            {
                try
                {
                    ExternalControlHolder.Current.GetControlState();
                    if (Status != HealthStatus.Ok)
                    {
                        Status = HealthStatus.Ok;
                        Hint = "";
                    }
                }
                catch (Exception exception)
                {
                    if (Status != HealthStatus.Error)
                    {
                        Status = HealthStatus.Error;
                        // Logged only on the transition into Error, so a lasting failure is
                        // reported once while the hint is rewritten on every tick.
                        Log.Info(exception.Message ?? "");
                    }

                    if (ExternalControlHolder.Current != null)
                    {
                        ExternalControlHolder.SetExternalControl(null);
                    }

                    Hint = "Unable to connect to Velox software";
                }
            }
        }
    }
}
