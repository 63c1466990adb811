// Stand-in seam: how the Android stand-ins in stubs/Android reach the stand-in phone (stubs/Phone), which plays
// the operating system. The phone sets these hooks at start; the Android stand-ins call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace Android.Runtime
{
    public static class PhoneHost
    {
        /// <summary>The phone's settings file (stubs/Phone/phone.json), read by the phone at start.</summary>
        public static JsonObject Settings { get; set; } = new JsonObject();

        /// <summary>The app's private data folder.</summary>
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "shifter-phone");

        /// <summary>Runs an action on the UI thread (MAUI's dispatcher and Android's main Looper).</summary>
        public static Action<Action> PostToUiThread { get; set; } = action => action();

        /// <summary>Starts the activity an intent names; requestCode is -1 unless started for a result.</summary>
        public static Action<Android.App.Activity, Android.Content.Intent, int> StartActivity { get; set; }

        /// <summary>What is open over the page (dialog, permission request, file chooser...), newest last.</summary>
        public static List<OpenRequest> Open { get; } = new List<OpenRequest>();

        /// <summary>Called after something was added to or removed from Open.</summary>
        public static Action Changed { get; set; } = () => { };

        /// <summary>Shows a toast.</summary>
        public static Action<string> ShowToast { get; set; } = text => Console.WriteLine("toast: " + text);

        public static void AddOpen(OpenRequest request)
        {
            lock (Open) Open.Add(request);
            Changed();
        }

        public static void RemoveOpen(OpenRequest request)
        {
            lock (Open) Open.Remove(request);
            Changed();
        }
    }

    /// <summary>One thing open on the screen that the user answers with the phone's "answer" command.</summary>
    public class OpenRequest
    {
        /// <summary>"alert", "dialog", "permission", "file chooser", "share chooser"...</summary>
        public string Kind { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>Extra lines the screen prints (an entry's text, list items...).</summary>
        public List<string> Lines { get; } = new List<string>();
        public List<string> Buttons { get; } = new List<string>();
        /// <summary>Takes the user's answer: the button and, for text or a path, the text. Returns false when refused.</summary>
        public Func<string, string, bool> Answer { get; set; }
    }
}
