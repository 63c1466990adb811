/*
 * Abstract MAUI page base that holds bindable state for text, activity and progress indicators, a
 * progress value and a snackbar. ShowProgress and DismissProgress hand off to the view model only
 * when BindingContext is a TBBasePageViewModel, and otherwise do nothing. The hardware back button
 * is always consumed, and the page pops itself only when that view model sets IsAllowBackPress.
 * Subclasses must supply the PageBroughtToTop and PagePoppedFromStack hooks.
 */
using Shifter.ViewModels;

namespace Shifter.Views;
[XamlCompilation(XamlCompilationOptions.Compile)]
public abstract partial class TBBasePage : ContentPage
{
    /// <summary>
    /// Each setter in this class calls SetValue and then OnPropertyChanged. SetValue raises
    /// PropertyChanged only when the value changes, so the extra call also raises it when the same
    /// value is assigned again.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TBBasePage));
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            SetValue(TextProperty, value);
            OnPropertyChanged(nameof(Text));
        }
    }

    /// <summary>
    /// No default value is given, so TextColor reads as null until something sets it.
    /// </summary>
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TBBasePage));

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set
        {
            SetValue(TextColorProperty, value);
            OnPropertyChanged(nameof(TextColor));
        }
    }

    /// <summary>
    /// Like the other bool flags here, this starts as false.
    /// </summary>
    public static readonly BindableProperty IsActivityIndicatorLayoutProperty = BindableProperty.Create(nameof(IsActivityIndicatorLayout), typeof(bool), typeof(TBBasePage), default(bool));
    public bool IsActivityIndicatorLayout
    {
        get => (bool)GetValue(IsActivityIndicatorLayoutProperty);
        set
        {
            SetValue(IsActivityIndicatorLayoutProperty, value);
            OnPropertyChanged(nameof(IsActivityIndicatorLayout));
        }
    }

    public static readonly BindableProperty IsActivityIndicatorProperty = BindableProperty.Create(nameof(IsActivityIndicator), typeof(bool), typeof(TBBasePage), default(bool));

    public bool IsActivityIndicator
    {
        get => (bool)GetValue(IsActivityIndicatorProperty);
        set
        {
            SetValue(IsActivityIndicatorProperty, value);
            OnPropertyChanged(nameof(IsActivityIndicator));
        }
    }

    public static readonly BindableProperty IsProgressIndicatorLayoutProperty = BindableProperty.Create(nameof(IsProgressIndicatorLayout), typeof(bool), typeof(TBBasePage), default(bool));

    public bool IsProgressIndicatorLayout
    {
        get => (bool)GetValue(IsProgressIndicatorLayoutProperty);
        set
        {
            SetValue(IsProgressIndicatorLayoutProperty, value);
            OnPropertyChanged(nameof(IsProgressIndicatorLayout));
        }
    }

    /// <summary>
    /// The numeric progress starts at 0. Its text companion, UpdateProgressValue, starts as null.
    /// </summary>
    public static readonly BindableProperty UpdateProgressProperty = BindableProperty.Create(nameof(UpdateProgress), typeof(double), typeof(TBBasePage), default(double));

    public double UpdateProgress
    {
        get => (double)GetValue(UpdateProgressProperty);
        set
        {
            SetValue(UpdateProgressProperty, value);
            OnPropertyChanged(nameof(UpdateProgress));
        }
    }

    public static readonly BindableProperty UpdateProgressValueProperty = BindableProperty.Create(nameof(UpdateProgressValue), typeof(string), typeof(TBBasePage), default(string));

    public string UpdateProgressValue
    {
        get => (string)GetValue(UpdateProgressValueProperty);
        set
        {
            SetValue(UpdateProgressValueProperty, value);
            OnPropertyChanged(nameof(UpdateProgressValue));
        }
    }
    /// <summary>
    /// Snackbar visibility, message and background colour are kept as separate properties. The
    /// colour is stored as a string, not as a Color.
    /// </summary>
    public static readonly BindableProperty IsShowSnackBarProperty = BindableProperty.Create(nameof(IsShowSnackBar), typeof(bool), typeof(TBBasePage), default(bool));
    public bool IsShowSnackBar
    {
        get => (bool)GetValue(IsShowSnackBarProperty);
        set
        {
            SetValue(IsShowSnackBarProperty, value);
            OnPropertyChanged(nameof(IsShowSnackBar));
        }
    }

    public static readonly BindableProperty SnackBarMessageProperty = BindableProperty.Create(nameof(SnackBarMessage), typeof(string), typeof(TBBasePage), default(string));
    public string SnackBarMessage
    {
        get => (string)GetValue(SnackBarMessageProperty);
        set
        {
            SetValue(SnackBarMessageProperty, value);
            OnPropertyChanged(nameof(SnackBarMessage));
        }
    }

    public static readonly BindableProperty SnackBarBgColorProperty = BindableProperty.Create(nameof(SnackBarBgColor), typeof(string), typeof(TBBasePage), default(string));
    public string SnackBarBgColor
    {
        get => (string)GetValue(SnackBarBgColorProperty);
        set
        {
            SetValue(SnackBarBgColorProperty, value);
            OnPropertyChanged(nameof(SnackBarBgColor));
        }
    }

    /// <summary>
    /// The back button title is set to empty, and the page background is black at 0.4 alpha, so
    /// content behind the page stays partly visible.
    /// </summary>
    public TBBasePage()
    {
        InitializeComponent();
        NavigationPage.SetBackButtonTitle(this, string.Empty);
        BackgroundColor = new Color(0, 0, 0, 0.4f);
    }
    /// <summary>
    /// The base class never calls these hooks itself. Whatever code pushes and pops pages must
    /// invoke them.
    /// </summary>
    public abstract void PageBroughtToTop();

    public abstract void PagePoppedFromStack();

    /// <summary>
    /// This is a plain auto-property and not bindable. Nothing in this class sets or reads it.
    /// </summary>
    public bool IsOnTop { get; set; }

    /// <summary>
    /// If BindingContext is null or some other type, the call is silently ignored.
    /// </summary>
    public void DismissProgress()
    {
        if (BindingContext is TBBasePageViewModel baseVM)
        {
            baseVM.DismissProgress();
        }
    }

    /// <summary>
    /// isProgress defaults to false and is passed through unchanged to the view model.
    /// </summary>
    public void ShowProgress(string message, bool isProgress = false)
    {
        if (BindingContext is TBBasePageViewModel baseVM)
        {
            baseVM.ShowProgress(message, isProgress);
        }
    }

    /// <summary>
    /// The method always returns true, so the platform never handles the back press itself. When
    /// the view model disallows it, or the context is not a TBBasePageViewModel, the press does
    /// nothing.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        if (BindingContext is TBBasePageViewModel baseVM && baseVM.IsAllowBackPress)
        {
            PerformBack();
        }
        return true;
    }
    /// <summary>
    /// Because this is async void, callers cannot await the pop or catch its exceptions. The count
    /// check skips the pop when the navigation stack is empty.
    /// </summary>
    public async void PerformBack()
    {
        if (Navigation.NavigationStack.Count > 0)
        {
            await Navigation.PopAsync();
        }
    }
}
