// Stand-in for Android.Content.BroadcastReceiver and IntentFilter: receivers registered with a Context and the
// actions they take.
using System.Collections.Generic;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action)
        {
            if (!actions.Contains(action))
                actions.Add(action);
        }

        public bool HasAction(string action) => action != null && actions.Contains(action);
    }
}
