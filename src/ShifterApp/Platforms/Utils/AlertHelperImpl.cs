/*
 * Shows Android dialogs for shared UI code: plain alerts with optional buttons, and entry popups
 * for text, secure or numeric input. Both kinds go through the single alertDialog field, so a new
 * dialog closes or replaces the one on screen. All dialog work is posted to the main thread.
 * Numeric popups check typed text with EditTextFilter, which enables OK only for values in range.
 * Forward/back popups carry the sign in two toggle buttons, which GetText turns into a leading
 * minus when the result is reported.
 */
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using Shifter.Controls;
using Shifter.DependencyInterface;
using ShifterApp.Helpers;
using ShifterApp.Platforms.Android;
using ShifterApp.Translation;
using Android.Views;
using Android.Widget;
using Android.Text;
using System;
using Microsoft.Maui.ApplicationModel;
using System.Globalization;
using Button = Android.Widget.Button;
using View = Android.Views.View;

namespace ShifterApp.Platforms.Utils
{
    /// <summary>
    /// One shared instance through Instance; the view fields below belong to whichever dialog was
    /// built last.
    /// </summary>
    public class AlertHelperImpl : IAlertHelper
    {
        private const string TAG = "AlertHelperImpl";
        private global::Android.App.ProgressDialog _ProgressDialog;
        private global::Android.App.AlertDialog alertDialog;
        /// <summary>
        /// Views from the most recently inflated entry popup; ShowEntryPopup assigns them and
        /// GetText reads btnBack when a dialog button is pressed.
        /// </summary>
        private Button btnForward;
        private Button btnBack;
        private LinearLayout forwardback;
        private TextView hintText;
        private EntryPopup popup;

        static AlertHelperImpl instance;

        public static AlertHelperImpl Instance
        {
            get
            {
                // The instance is created on first access and the same one is returned afterwards.
                return instance ?? (instance = new AlertHelperImpl());
            }
        }
        public void ShowAlert(string title, string message = null, string positiveActionText = null, string negativeActionText = null, IAlertButtonListener listener = null, bool isCancelable = false, bool cancelOnAction = true)
        {
            // When the main activity is not visible the call returns at once and any existing
            // alert stays as it is.
            if ((!((MainActivity)Platform.CurrentActivity).IsActivityVisible()))
            {
                return;
            }
            // The dismissal is dispatched before the builder work below, so the previous alert is
            // closed before the new one is stored in alertDialog.
            DismissAlert();

            MainThread.BeginInvokeOnMainThread(() => {
                var builder = new global::Android.App.AlertDialog.Builder(Platform.CurrentActivity);
                
                builder.SetTitle(title).SetMessage(message).SetCancelable(isCancelable);

                // A button is added only when its text is non-empty; with neither text the dialog
                // can be left only if isCancelable is true.
                if (!string.IsNullOrEmpty(negativeActionText))
                {
                    builder.SetNegativeButton(negativeActionText, (sender, args) =>
                    {
                        // Dismiss is called explicitly only when cancelOnAction is set; the
                        // listener is notified either way.
                        if (cancelOnAction)
                        {
                            ((global::Android.App.AlertDialog)sender).Dismiss();
                        }

                        if (listener != null)
                            listener.NegativeButtonClicked();
                    });
                }

                if (!string.IsNullOrEmpty(positiveActionText))
                {
                    builder.SetPositiveButton(positiveActionText, (sender, args) =>
                    {
                        if (cancelOnAction)
                        {
                            ((global::Android.App.AlertDialog)sender).Dismiss();
                        }

                        if (listener != null)
                            listener.PositiveButtonClicked();
                    });
                }

                // Show creates and displays the dialog; keeping it in alertDialog lets
                // DismissAlert and ShowEntryPopup close it later.
                alertDialog = builder.Show();
            });
        }

        public void DismissAlert()
        {
            MainThread.BeginInvokeOnMainThread(() => {
                // A null or already hidden dialog is left alone, so calling this with nothing on
                // screen does nothing.
                if (alertDialog != null && alertDialog.IsShowing)
                    alertDialog.Dismiss();
            });
        }

        public void ShowEntryPopup(EntryPopup popup)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // An open dialog is closed first, and the popup being opened gets an OnPopupClosed
                // call reporting Cancel with its own starting text.
                if (alertDialog != null && alertDialog.IsShowing)
                {
                    popup.OnPopupClosed(new EntryPopupClosedArgs() { Button = ResourceLoader.Instance["Cancel"], Text = popup.Text });
                    alertDialog.Dismiss();
                }

                global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(Platform.CurrentActivity);
                EditText edit = null;

                // The layout is inflated fresh for every popup, and its views go into fields so
                // GetText and the button handlers act on this popup's controls.
                View view = LayoutInflater.From(Platform.CurrentActivity).Inflate(Resource.Layout.popup_number_for_back, null);
                hintText = (view.FindViewById<TextView>(Resource.Id.textView1));
                edit = view.FindViewById<EditText>(Resource.Id.number);
                btnForward = view.FindViewById<Button>(Resource.Id.btn_forward);
                btnBack = view.FindViewById<Button>(Resource.Id.btn_back);
                forwardback = view.FindViewById<LinearLayout>(Resource.Id.forwardBack);

                edit.Text = popup.Text;
                builder.SetView(view);
                builder.SetTitle(popup.Title);
                // Both buttons report the typed text through GetText, so a selected back/left
                // button adds a minus sign to the value.
                builder.SetPositiveButton(ResourceLoader.Instance["Ok"], (senderAlert, args) => {
                    popup.OnPopupClosed(new EntryPopupClosedArgs() { Button = ResourceLoader.Instance["Ok"], Text = GetText(edit.Text) });
                });
                builder.SetNegativeButton(ResourceLoader.Instance["Cancel"], (senderAlert, args) => {
                    popup.OnPopupClosed(new EntryPopupClosedArgs() { Button = ResourceLoader.Instance["Cancel"], Text = GetText(edit.Text) });
                });

                builder.SetCancelable(false);
                alertDialog = builder.Create();
                // Show comes before the input setup because AlertDialog creates its buttons when
                // shown, and EditTextFilter needs the positive button to enable or disable it.
                alertDialog.Show();

                if (popup.Style == EntryPopupStyle.SecureTextInput)
                {
                    edit.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                }
                else if (popup.Style == EntryPopupStyle.NumberInput || popup.Style == EntryPopupStyle.NumberForwardBackInput || popup.Style == EntryPopupStyle.NumberLeftRightInput)
                {
                    this.popup = popup;
                    hintText.Visibility = ViewStates.Visible;

                    // Numeric styles convert the starting text using the current culture's number
                    // format.
                    double value = Convert.ToDouble(popup.Text);

                    if(popup.Style == EntryPopupStyle.NumberForwardBackInput || popup.Style == EntryPopupStyle.NumberLeftRightInput)
                    {
                        // The input filter bounds typed values to plus or minus MaxValue, since
                        // the sign is chosen with the buttons rather than typed.
                        edit.SetFilters(new global::Android.Text.IInputFilter[] { new CustomInputFilter(-1*popup.MaxValue, popup.MaxValue) });

                        if(popup.Style == EntryPopupStyle.NumberLeftRightInput)
                        {
                            btnForward.Text = ResourceLoader.Instance["right"];
                            btnBack.Text = ResourceLoader.Instance["left"];
                        }

                        forwardback.Visibility = ViewStates.Visible;

                        // Example: a starting text of "-2.5" selects the back button and puts
                        // "2.50" in the field; pressing OK then returns "-2.50" through GetText.
                        if( value < 0)
                        {
                            value = value * -1;
                            btnForward.Selected = false;
                            btnBack.Selected = true;
                        } 
                        else
                        {
                            btnForward.Selected = true;
                            btnBack.Selected = false;
                        }


                        edit.Text = string.Format("{0:0.00}",value);
                        // These two handlers make the buttons act as a pair in which exactly one
                        // is selected.
                        btnForward.Click += (sender, e) =>
                        {
                            btnForward.Selected = true;
                            btnBack.Selected = false;
                        };

                        btnBack.Click += (sender, e) =>
                        {
                            btnForward.Selected = false;
                            btnBack.Selected = true;
                        };
                    }
                    else
                    {
                        // The watcher is attached before the text is set, so setting the formatted
                        // value runs the range check at once and sets the OK button's initial
                        // state.
                        edit.AddTextChangedListener(new EditTextFilter(popup.MinValue, popup.MaxValue, alertDialog));
                        edit.Text = string.Format("{0:0.00}", value);
                    }                       

                    
                    // Example: min 0, max 10 and unit "mm" give the translated phrases followed by
                    // "0.00", "10.00" and "mm".
                    hintText.Text = ResourceLoader.Instance["enter_a_value_between"] + " " + string.Format("{0:0.00}", popup.MinValue) + " "
                        + ResourceLoader.Instance["and"] + " " + string.Format("{0:0.00}", popup.MaxValue) + " " + popup.Unit;
                }
                else
                {
                    edit.InputType = InputTypes.ClassText;
                }

                // SubText, when set, replaces the range hint for any style and makes the hint
                // visible.
                if (popup.SubText != null)
                {
                    hintText.Text = popup.SubText;
                    hintText.Visibility = ViewStates.Visible;
                }
            });
        }

        /// <summary>
        /// Only the sign is added; the typed text otherwise passes through unchanged, e.g. "3.00"
        /// with back selected becomes "-3.00".
        /// </summary>
        private string GetText(string editText)
        {
            string text = "";
            if ((btnBack != null) && (btnBack.Selected))
            {
                text = "-" + editText;
            } else
            {
                text = editText;
            }

            return text;
        }

        /// <summary>
        /// Text watcher that enables the dialog's positive button only while the field holds a
        /// number between min and max.
        /// </summary>
        private class EditTextFilter : Java.Lang.Object, global::Android.Text.ITextWatcher
        {
            private double min, max;
            private global::Android.App.AlertDialog alert;

            public EditTextFilter(double min, double max, global::Android.App.AlertDialog alertDialog)
            {
                this.min = min;
                this.max = max;
                alert = alertDialog;
            }

            public void OnTextChanged(Java.Lang.ICharSequence text, int start, int before, int count)
            {
                try
                {
                    string value = text.ToString();
                    // PositiveInfinity marks "not parsed", so an entry that fails to convert
                    // disables OK.
                    double number = double.PositiveInfinity;

                    try
                    {
                        // This removes the separator that is not the culture's decimal mark. With
                        // ',' as the decimal, "1.234,5" becomes "1234,5". Text that can't be
                        // converted, such as an empty field, is logged and leaves number at
                        // PositiveInfinity.
                        if (Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Equals(','))
                        {
                            value = value.Replace(".", "");
                        }
                        else
                        {
                            value = value.Replace(",", "");
                        }
                        number = Convert.ToDouble(value);
                    }
                    catch (FormatException e)
                    {
                        FileLoggerImp.Instance.LogAndFlush(e.StackTrace);
                    }
                    

                    if (number != double.PositiveInfinity && IsInRange(min, max, number))
                    {
                        alert.GetButton((int)DialogButtonType.Positive).Enabled = true;
                    }
                    else
                    {
                        alert.GetButton((int)DialogButtonType.Positive).Enabled = false;
                    }
                }
                catch (System.Exception e)
                {
                    // Any other failure, such as a missing button, is logged and leaves the button
                    // state as it was.
                    FileLoggerImp.Instance.LogAndFlush("FilterFormatted Error: " + e.Message);
                }
            }

            /// <summary>
            /// Accepts the bounds in either order, both ends inclusive: with min 10 and max 0, a
            /// value of 5 is in range.
            /// </summary>
            private Boolean IsInRange(double min, double max, double value)
            {
                if (max > min)
                {
                    return value >= min && value <= max;
                }
                else
                {
                    return value >= max && value <= min;
                }
            }

            public void AfterTextChanged(IEditable s)
            {

            }

            public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
            {

            }
        }
    }
}
