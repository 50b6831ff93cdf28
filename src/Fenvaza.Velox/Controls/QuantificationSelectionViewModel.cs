/*
 * Presents the four bits of the shared static Settings.QuantificationMode flags as four bindable
 * booleans. The constructor copies the current flags into the fields through ReadSettings. Each
 * setter stores the new value, then rewrites all four bits of the shared mode from the four
 * properties, then raises PropertyChanged. When no bit remains set, the change is refused: a
 * message is shown, the previous mode is put back and the fields are re-read. Otherwise the mode
 * is written to the configuration file.
 */
using Fenvaza.Velox.External;
using Fenvaza.Velox.VeloxSettings;
using Fenvaza.Velox.VeloxSettings.MvvmBase;
using System.Windows;

namespace Fenvaza.Velox.Controls
{
    public class QuantificationSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the check states; ReadSettings writes them directly so that loading
        /// neither saves the settings nor raises notifications.
        /// </summary>
        private bool integratedSelected;
        private bool deconvolutedSelected;
        private bool weightPercentSelected;
        private bool atomicPercentSelected;

        public bool IntegratedSelected
        {
            get
            {
                return integratedSelected;
            }
            set
            {
                integratedSelected = value;
                // The mode update runs before the notification so that a refused change is already
                // undone when the binding re-reads the getter. Example: only Integrated is checked
                // and the user clears it; the field becomes false, the mode becomes None,
                // ReadSettings sets the field back to true, and the notification then re-checks
                // the box.
                UpdateQuantificationMode();
                OnPropertyChanged();
            }
        }

        public bool DeconvolutedSelected
        {
            get
            {
                return deconvolutedSelected;
            }
            set
            {
                deconvolutedSelected = value;
                UpdateQuantificationMode();
                OnPropertyChanged();
            }
        }

        public bool WeightPercentSelected
        {
            get
            {
                return weightPercentSelected;
            }
            set
            {
                weightPercentSelected = value;
                UpdateQuantificationMode();
                OnPropertyChanged();
            }
        }

        public bool AtomicPercentSelected
        {
            get
            {
                return atomicPercentSelected;
            }
            set
            {
                atomicPercentSelected = value;
                UpdateQuantificationMode();
                OnPropertyChanged();
            }
        }

        public QuantificationSelectionViewModel()
        {
            ReadSettings();
        }

        private void ReadSettings()
        {
            // Each field is true when its bit is set; for example, a mode of
            // Integrated|WeightPercent gives Integrated and WeightPercent true and the other two
            // false.
            integratedSelected = (Settings.QuantificationMode & QuantificationMode.Integrated) != 0;
            deconvolutedSelected = (Settings.QuantificationMode & QuantificationMode.Deconvoluted) != 0;
            weightPercentSelected = (Settings.QuantificationMode & QuantificationMode.WeightPercent) != 0;
            atomicPercentSelected = (Settings.QuantificationMode & QuantificationMode.AtomicPercent) != 0;
        }

        private void UpdateQuantificationMode()
        {
            // Snapshot taken before any bit changes, so a refused selection can restore the exact
            // earlier value.
            QuantificationMode originalMode = Settings.QuantificationMode;

            // Each property sets or clears only its own bit; bits outside these four keep their
            // value.
            if (IntegratedSelected)
            {
                Settings.QuantificationMode |= QuantificationMode.Integrated;
            }
            else
            {
                Settings.QuantificationMode &= ~QuantificationMode.Integrated;
            }

            if (DeconvolutedSelected)
            {
                Settings.QuantificationMode |= QuantificationMode.Deconvoluted;
            }
            else
            {
                Settings.QuantificationMode &= ~QuantificationMode.Deconvoluted;
            }

            if (WeightPercentSelected)
            {
                Settings.QuantificationMode |= QuantificationMode.WeightPercent;
            }
            else
            {
                Settings.QuantificationMode &= ~QuantificationMode.WeightPercent;
            }

            if (AtomicPercentSelected)
            {
                Settings.QuantificationMode |= QuantificationMode.AtomicPercent;
            }
            else
            {
                Settings.QuantificationMode &= ~QuantificationMode.AtomicPercent;
            }

            // This check is only reached when the fields would leave the mode at None, so at least
            // one mode always stays selected.
            if (Settings.QuantificationMode == QuantificationMode.None)
            {
                MessageBox.Show("You must select at least one quantification mode.");
                Settings.QuantificationMode = originalMode;
                // Re-reading brings the field that was just changed back in line with the restored
                // mode.
                ReadSettings();
            }
            else
            {
                // The configuration is written only for a valid selection, so a refused change
                // never reaches the file.
                Settings.SaveSettings();
            }
        }
    }
}
