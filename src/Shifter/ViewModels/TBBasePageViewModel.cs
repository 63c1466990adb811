using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Shifter.Util;
using Shifter.ViewModels;
using ShifterApp.Translation;
using View = Shifter.Views;
using Microsoft.Maui.Graphics;
using Shifter.Views;

namespace Shifter.ViewModels
{
    /// <summary>
    /// This is View model base class for all view model classes
    /// </summary>
    public class TBBasePageViewModel : INotifyPropertyChanged
    {
        private bool _IsActivityIndicatorLayout = false;
        private bool _IsProgressIndicatorLayout = false;
        private bool _IsActivityIndicator = false;
        private string _IndicatorText = null;
        private double _UpdateProgress = 0;
        private string _UpdateProgressValue = null;
        private bool _IsShowSnackBar;
        private string _SnackBarMessage;
        private Color _TextColor = null;
        private string _SnackBarBgColor = null;
        public ProgressDelegate progressDelegate;
        /// <summary>
        /// Note: Will set is back press allow value , if this value set to 'false'
        /// then user can not go back to previous page by press back key 
        /// </summary>
        public bool IsAllowBackPress { get; set; } = true;

        /// <summary>
        /// Note: This will define the loading bar
        /// behavier
        /// </summary>
        public bool IsActivityIndicatorLayout
        {
            get
            {
                return _IsActivityIndicatorLayout;
            }
            set
            {
                _IsActivityIndicatorLayout = value;
                OnPropertyChanged("IsActivityIndicatorLayout");
            }
        }


        /// <summary>
        /// Note: This will determine visiability of loadding bar
        /// behavier in progress bar
        /// </summary>
        public bool IsProgressIndicatorLayout
        {
            get
            {
                return _IsProgressIndicatorLayout;
            }
            set
            {
                _IsProgressIndicatorLayout = value;
                OnPropertyChanged("IsProgressIndicatorLayout");
            }
        }


        /// <summary>
        /// Note: Will define whether it is determegnate or indetegnate
        /// indicator. like progress bar and spinner.
        /// </summary>

        public bool IsActivityIndicator
        {
            get
            {
                return _IsActivityIndicator;
            }
            set
            {
                _IsActivityIndicator = value;
                OnPropertyChanged("IsActivityIndicator");
            }
        }

        /// <summary>
        /// Note: Will store the percentage of progressbar
        /// </summary>

        public double UpdateProgress
        {
            get
            {
                return _UpdateProgress;
            }
            set
            {
                _UpdateProgress = value ;
                OnPropertyChanged("UpdateProgress");
            }
        }

        /// <summary>
        /// Note: This will store the Indicator text
        /// and will show in loadding bar
        /// </summary>

        public string IndicatorText
        {
            get
            {
                return _IndicatorText;
            }
            set
            {
                _IndicatorText = value;
                OnPropertyChanged("IndicatorText");
            }
        }

        /// <summary>
        /// Note: This will store the current progress indicator
        /// and will show in loadding bar disply bar
        /// </summary>

        public string UpdateProgressValue
        {
            get
            {
                return _UpdateProgressValue;
            }
            set
            {
                _UpdateProgressValue = value;
                OnPropertyChanged("UpdateProgressValue");
            }
        }

        public bool IsShowSnackBar
        {
            get => this._IsShowSnackBar;

            set
            {
                this._IsShowSnackBar = value;
                OnPropertyChanged("IsShowSnackBar");
            }
        }

        public string SnackBarMessage
        {
            get => this._SnackBarMessage;

            set
            {
                this._SnackBarMessage = value;
                this.OnPropertyChanged("SnackBarMessage");
            }
        }

        public Microsoft.Maui.Graphics.Color TextColor
        {
            get => this._TextColor;

            set
            {
                this._TextColor = value;
                this.OnPropertyChanged("TextColor");
            }
        }

        public string SnackBarBgColor
        {
            get => this._SnackBarBgColor;

            set
            {
                this._SnackBarBgColor = value;
                this.OnPropertyChanged("SnackBarBgColor");
            }
        }

        /// <summary>
        /// Note: View model constructor
        /// used to initialized the initial values of variables
        /// </summary>

        public TBBasePageViewModel()
        {

            // Wraps ShowProgressState so work can report progress and toasts through a delegate
            // without holding this view model.
            this.progressDelegate = new ProgressDelegate(ShowProgressState);

            IsShowSnackBar = false;
        }

        public void DismissProgress()
        {
            IsAllowBackPress = true;
            // This is null unless the main page is a LandingPage, and then the navigation bar call
            // is skipped.
            var parentPage = Microsoft.Maui.Controls.Application.Current.MainPage as View.LandingPage;
            if (parentPage != null)
            {
                parentPage.SetNavigationBar(false);
            }
            // Only the outer layout flag is cleared. The spinner and bar flags keep their values
            // until the next ShowProgress sets them.
            this.IsActivityIndicatorLayout = false;

        }

        /// <summary>
        /// Note: This method will show progress state 
        /// and update progres bar 
        /// </summary>
        /// <param name="progressType"></param>
        /// <param name="progressValue"></param>
        /// <param name="message"></param>
        public void ShowProgressState(ProgressType progressType, ProgressState progressValue, string message)
        {
            // Only a download that reaches DONE or FAILURE dismisses. Other states, and progress
            // types other than SNACKBAR, are ignored, and the bar is not advanced here.
            if (progressType == ProgressType.DOWNLOAD_PROGRESS)
            {
                if (progressValue == ProgressState.DONE || progressValue == ProgressState.FAILURE)
                {
                    DismissProgress();
                }
            }
            else if (progressType == ProgressType.SNACKBAR)
            {
                ShowSnackBar(message);
            }

        }

        /// <summary>
        /// Info : Method to define snack bar message and display time
        /// </summary>
        public async void ShowSnackBar(string message)
        {
            // This is async void, so callers return before the bar hides and cannot catch
            // exceptions from it. It also overwrites the percentage text, which shows the message
            // until the next UpdateProgressBar or ShowProgress.
            UpdateProgressValue = message;
            // Red only when the message exactly equals the localized "license_installation" and
            // "failed" texts joined by one space. Any other text, including other failures, gets
            // green. A null message throws here.
            if (message.Equals(ResourceLoader.Instance["license_installation"] + " " + ResourceLoader.Instance["failed"]))
            {
                SnackBarBgColor = "#FF0000";
            }
            else
            {
                SnackBarBgColor = "#5E9331";
            }
            SnackBarMessage = message;
            IsShowSnackBar = true;
            // Each call hides the bar after its own 2000 ms. A second call within that window is
            // hidden when the first call's delay ends.
            await Task.Delay(2000);
            IsShowSnackBar = false;
        }


        /// <summary>
        /// Note: This method will show spinner
        /// and message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isProgress"></param>
        public void ShowProgress(string message, bool isProgress = false)
        {
            // Set first so back press stays blocked while busy; DismissProgress restores it.
            IsAllowBackPress = false;
            var parentPage = Microsoft.Maui.Controls.Application.Current.MainPage as View.LandingPage;
            if (parentPage != null)
            {
                parentPage.SetNavigationBar(true);
            }
            this.IsActivityIndicatorLayout = true;
            // The spinner and bar flags always get opposite values, so after this call the two are
            // never both on.
            this.IsActivityIndicator = !isProgress;
            this.IndicatorText = message;
            this.IsProgressIndicatorLayout = isProgress;
            // Reset so a bar reused after an earlier run starts at "0 %" rather than the old
            // percentage.
            this.UpdateProgressValue = "0 %";
            UpdateProgress = 0;
            if (isProgress)
            {
                this.TextColor = Microsoft.Maui.Graphics.Colors.Black;
            }
            else
            {
                this.TextColor = Microsoft.Maui.Graphics.Colors.Gray;
            }
        }

        /// <summary>
        /// Note: This method will update progressbar value
        /// </summary>
        /// <param name="ProgressValue"></param>

        public void UpdateProgressBar(double ProgressValue)
        {
            UpdateProgress = ProgressValue;
            // ProgressValue is a fraction. 0.456 gives 45.6, truncated to "45 %", and 0.999 gives
            // "99 %". UpdateProgress keeps the raw fraction.
            UpdateProgressValue = ((int)(ProgressValue * 100)).ToString() + " %";
        }

        /// <summary>
        /// The signature matches ShowProgressState; message is used only for TOAST.
        /// </summary>
        public delegate void ProgressDelegate(ProgressType progressType, ProgressState progressValue, string message);


        #region PropertyChange
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion



    }


}
