namespace Shifter.Util
{
    /// <summary>
    /// Alerts on the app's current page and short toasts, from any thread.
    /// </summary>
    public class AlertUtil
    {
        private static AlertUtil instance;

        public static AlertUtil Instance => instance ??= new AlertUtil();

        /// <summary>
        /// True when accept was chosen. Without cancel the alert has the accept button only, and
        /// closing it counts as accepting.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel = null)
        {
            return MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (cancel != null)
                    return await Application.Current.MainPage.DisplayAlertAsync(title, message, accept, cancel);
                await Application.Current.MainPage.DisplayAlertAsync(title, message, accept);
                return true;
            });
        }

        public void ShowToast(string message)
        {
            MainThread.BeginInvokeOnMainThread(() =>
                global::Android.Widget.Toast.MakeText(global::Android.App.Application.Context, message, global::Android.Widget.ToastLength.Short).Show());
        }
    }
}
