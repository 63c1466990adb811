// Stand-in for Android.Hardware.Camera's camera count: the phone has its cameras when the settings give "camera"
// (the image file they see).
using Android.Runtime;

namespace Android.Hardware
{
    public class Camera : Java.Lang.Object
    {
        private Camera()
        {
        }

        /// <summary>A back and a front camera when the phone has a camera, else none.</summary>
        public static int NumberOfCameras => PhoneHost.Settings["camera"] != null ? 2 : 0;
    }
}
