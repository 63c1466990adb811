// Stand-in for AndroidX.AppCompat.App: AppCompatActivity and the AppCompat AlertDialog with its Builder (the platform
// AlertDialog stand-in's builder, on a dialog of this type).
using System;
using Android.Content;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context)
        {
        }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(new AlertDialog(context))
            {
            }

            public new AlertDialog Show() => (AlertDialog)base.Show();
        }
    }
}
