// Stand-in for android.util.Log (Android.Util.Log): logcat lines, written to standard error as "E/tag: message".
using System;

namespace Android.Util
{
    public sealed class Log : Java.Lang.Object
    {
        private Log()
        {
        }

        public static int Debug(string tag, string msg) => Write('D', tag, msg);

        public static int Info(string tag, string msg) => Write('I', tag, msg);

        public static int Warn(string tag, string msg) => Write('W', tag, msg);

        public static int Error(string tag, string msg) => Write('E', tag, msg);

        private static int Write(char priority, string tag, string msg)
        {
            string line = priority + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}
