/*
 * Progress window that serves as its own DataContext and INotifyPropertyChanged source. Each
 * public setter stores its value through SetProperty and then writes straight into the named
 * control through Dispatcher.Invoke, so worker threads can report progress directly. Window_Loaded
 * resets the counters. Start records the start time and starts a DispatcherTimer, whose ticks turn
 * the elapsed time into an hh:mm:ss label. The timer stops when the window closes. Clicking cancel
 * puts the window into a cancelling state and raises CancelRequested; stopping the work is left to
 * the subscriber.
 */
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    public partial class frmProgressBar : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private int _progress;
        private string _elapsedTime;
        private string _statusText;
        private DateTime _startTime;
        private bool _IsIndeterminate;
        private bool _isCancelEnabled;
        private bool _isCancelVisible;
        private bool _showInternetWarning;
        /// <summary>
        /// Ticks only after Start is called, and stops when the window closes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer progressTimer;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised once from the cancel button click, after the button has already been disabled.
        /// </summary>
        public event System.EventHandler CancelRequested;

        /// <summary>
        /// Uses the default equality comparer, assigns and raises PropertyChanged only when the
        /// value differs, and returns whether that happened.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, newValue))
            {
                field = newValue;
                this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                return true;
            }

            return false;
        }

        public int Progress
        {
            get => this._progress;
            set
            {
                this.SetProperty(ref this._progress, value);
                // The control is refreshed even when SetProperty reports no change. Invoke blocks
                // the caller until the UI thread has applied the value.
                this.Dispatcher.Invoke(() =>
                {
                    this.pbProgress.Value = this.Progress;
                    this.lblProgress.Content = this.Progress.ToString();
                });
            }
        }

        public bool IsIndeterminate
        {
            get => this._IsIndeterminate;
            set
            {
                this.SetProperty(ref this._IsIndeterminate, value);
                this.Dispatcher.Invoke(() =>
                {
                    // While the bar is indeterminate the label shows text in place of the number;
                    // turning it off restores the current Progress value.
                    this.lblProgress.Content = value ? "Processing ..." : this.Progress.ToString();
                });
            }
        }

        public string ElapsedTime
        {
            get => this._elapsedTime;
            set
            {
                this.SetProperty(ref this._elapsedTime, value);
                this.Dispatcher.Invoke(() =>
                {
                    this.lblTimer.Content = this.ElapsedTime;
                });
            }
        }

        public string StatusText
        {
            get => this._statusText;
            set
            {
                this.SetProperty(ref this._statusText, value);
                this.Dispatcher.Invoke(() =>
                {
                    // A null or whitespace status shows a fallback text, while the field keeps the
                    // raw value.
                    this.lblStatus.Content = string.IsNullOrWhiteSpace(this.StatusText) ? "Processing..." : this.StatusText;
                });
            }
        }

        public bool IsCancelEnabled
        {
            get => this._isCancelEnabled;
            set
            {
                this.SetProperty(ref this._isCancelEnabled, value);
                this.Dispatcher.Invoke(() =>
                {
                    this.btnCancel.IsEnabled = value;
                });
            }
        }

        public bool IsCancelVisible
        {
            get => this._isCancelVisible;
            set
            {
                this.SetProperty(ref this._isCancelVisible, value);
                this.Dispatcher.Invoke(() =>
                {
                    // Collapsed rather than Hidden, so the button also gives up its layout space.
                    this.btnCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                });
            }
        }

        public bool ShowInternetWarning
        {
            get => this._showInternetWarning;
            set
            {
                this.SetProperty(ref this._showInternetWarning, value);
                this.Dispatcher.Invoke(() => this.tbInternetWarning.Visibility = value ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        public DateTime StartTime
        {
            get => this._startTime;
            // StartTime has no control of its own; only OnTick reads it.
            set => this.SetProperty(ref this._startTime, value);
        }

        public frmProgressBar()
        {
            this.InitializeComponent();
            // With the window as its own DataContext, bindings on it resolve against these
            // properties and their PropertyChanged notifications.
            this.DataContext = this;
            this.progressTimer = new System.Windows.Threading.DispatcherTimer();
            this.progressTimer.Tick += this.OnTick;
            // Stopping on Closed keeps the timer from setting ElapsedTime on a window that has
            // already closed.
            this.Closed += (s, e) => this.progressTimer.Stop();

            // These setters touch btnCancel, so they have to run after InitializeComponent has
            // created it.
            this.IsCancelEnabled = true;
            this.IsCancelVisible = true;
        }

        private void OnTick(object sender, EventArgs e)
        {
            // The fractional seconds are removed from the default TimeSpan text. For example, 1
            // min 5.1234567 s formats as 00:01:05.1234567; the "." is at index 8, so 16 - 8 = 8
            // characters are removed, leaving 00:01:05.
            TimeSpan span = System.DateTime.Now.Subtract(this.StartTime);
            int index = span.ToString().IndexOf(".");
            // When the text has no "." (a whole number of seconds), ElapsedTime keeps its previous
            // value for this tick.
            if (index >= 0)
                this.ElapsedTime = span.ToString().Remove(index, span.ToString().Length - span.ToString().IndexOf("."));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A caller-supplied StatusText survives loading; only an empty one becomes
            // "Preparing...".
            this.StartTime = DateTime.Now;
            this.Progress = 0;
            this.ElapsedTime = "00:00:00";
            this.StatusText = string.IsNullOrWhiteSpace(this.StatusText) ? "Preparing..." : this.StatusText;
            // The cancel state set in the constructor or before Show is applied to the button
            // again.
            this.btnCancel.Visibility = this.IsCancelVisible ? Visibility.Visible : Visibility.Collapsed;
            this.btnCancel.IsEnabled = this.IsCancelEnabled;
        }

        public void Start()
        {
            // StartTime is reset here, so the elapsed time counts from Start and not from when the
            // window loaded.
            this.StartTime = DateTime.Now;
            this.progressTimer.Start();
        }

        /// <summary>
        /// Public so callers can also put the window into the cancelling state without a click.
        /// </summary>
        public void SetCancelRequestedState()
        {
            this.IsCancelEnabled = false;
            this.Dispatcher.Invoke(() =>
            {
                this.btnCancel.Content = "Cancelling...";
                this.lblStatus.Content = "Cancel requested. Please wait while the current safe operation finishes...";
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled and relabelled before subscribers run, so a later click
            // cannot raise CancelRequested a second time.
            this.SetCancelRequestedState();
            this.CancelRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
