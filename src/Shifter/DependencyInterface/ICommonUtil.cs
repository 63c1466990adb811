/*
 * Gathers platform utilities behind one interface: string and label lookup, screen control, a
 * background service, camera access, clipboard, firmware update and license conversion.
 */
using System;
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public interface ICommonUtil
    {
        string GetLabel(Type type, string name);
        bool IsServiceRunning();
        /// <summary>
        /// Both format arguments default to null, so callers may pass zero, one or two of them.
        /// </summary>
        string GetString(string name, string objects1 = null, string objects2 = null);
        void SetScreenOrientation(Boolean isLandscape);
        void KeepscreenON();
        void ShowPermissionActivity();
        bool IsNotificationListener();
        void InitService();
        void StopService();
        void UpdateFirmware(string uri);
        int GetNumCameras();
        void RequestCameraPermission(Delegate cameraPermissionDelegate);
        string GetClipBoardText();
        string ConvertLicenseData(string data);
        LicenseModel ConvertUriToLicenseModel(string codeList);
    }
}
