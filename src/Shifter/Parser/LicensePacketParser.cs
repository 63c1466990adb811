/*
 * Moves license files between the app and a connected device over TSIP as a chain of request and
 * response packets, where each response handler sends the next request. An upload turns JSON
 * license text into bytes, opens a temporary file on the device, writes it in 128-byte blocks and
 * closes it, then asks the device to install it, deletes the temporary file and downloads the
 * installed license to refresh the list. A download opens the installed license file, reads it
 * block by block into a string, parses it into LicenseModel entries, keeps earlier InsertedAt
 * values from preferences and fills the bound collection. The one shared instance holds file id,
 * offset and buffer state between packets, so each transfer depends on its responses arriving in
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Network.Response;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp.Helpers;
using ShifterApp.Translation;

namespace Shifter.Parser;

public class LicensePacketParser : TSIPCodec.ITSIPHandler
{
    /// <summary>
    /// Invoked with true when a download-open response reports that no installed license file
    /// exists.
    /// </summary>
    private System.Delegate TsipResponseDelegate;
    private System.Delegate CameraPermissionDelegate;
    private System.Delegate ProgressDelegate;
    /// <summary>
    /// Device path of the temporary file that uploads write to, that installation reads from, and
    /// that is deleted afterwards.
    /// </summary>
    private const string LICENSE_PATH = "A:\\Passcode\\Inbox\\tb_plus_temp_license.json";
    /// <summary>
    /// Device path of the installed license that DownloadLicenseFromShifter reads back.
    /// </summary>
    private const string INSTALLED_LICENSE_PATH = "A:\\Passcode\\license.json";
    /// <summary>
    /// Device file handle taken from each open, block and download response; it is set to -1 before
    /// an open request and 0 in a download-open response means no file.
    /// </summary>
    private long fileId = 0;
    /// <summary>
    /// Byte position of the next block in the current upload or download, reset to 0 by each open
    /// response.
    /// </summary>
    private long fileOffset = 0;
    private long totalDownloadSize = 0;
    /// <summary>
    /// Scratch buffer of 128 bytes shared by uploads and downloads; its length sets the block size
    /// for both directions.
    /// </summary>
    private byte[] LicenseDataBlock = new byte[128];
    /// <summary>
    /// Offset of the last download block appended, used to skip a repeated response for the same
    /// offset; -1 means nothing has been read yet.
    /// </summary>
    long lastFileOffsetRead = -1;
    private byte[] LicenseFileContent;
    private ObservableCollection<LicenseModel> licenseList;
    /// <summary>
    /// Download text built up block by block, reset to empty on each download-open response and
    /// parsed on close.
    /// </summary>
    private String DownloadedLicenseData;
    /// <summary>
    /// Allows only the first install response after an upload close to be handled; it is cleared
    /// once that response is processed.
    /// </summary>
    private bool IsInstallLicenseRequestCalled = false;
    /// <summary>
    /// Set when an upload closes so that the later delete response starts a fresh download of the
    /// installed license.
    /// </summary>
    private bool IsUpdateLicenseContent = false;

    private static LicensePacketParser instance;
    /// <summary>
    /// Created on first access and shared afterwards, so transfer state lives on this one object.
    /// </summary>
    public static LicensePacketParser Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new LicensePacketParser();
            }
            return instance;
        }
    }

    public string ConnectedDeviceSerialNumber { get; private set; }

    /// <summary>
    /// Registers this instance for license response packets so that ProcessReceivedPacket receives
    /// them; each transfer entry point calls it first.
    /// </summary>
    private void InitConnInterface()
    {
        ServiceHelper.GetService<ICommunication>().AddTsipHandler(TSIPPacket.LICENSE_RESP_ID, this);
    }

    public void SetTSIPResponseDecoderDelegate(System.Delegate tsipDecoderDelegate)
    {
        TsipResponseDelegate = tsipDecoderDelegate;
    }

    public void SetProgressDelegate(System.Delegate progressDelegate)
    {
        ProgressDelegate = progressDelegate;
    }

    public void SetLicenseListCollection(ObservableCollection<LicenseModel> licenseListModel)
    {
        licenseList = licenseListModel;
    }

    /// <summary>
    /// Starts the download chain; the open response arrives in ProcessReceivedPacket and continues
    /// in ProcessDownloadOpenResponse.
    /// </summary>
    public void DownloadLicenseFromShifter()
    {
        ServiceHelper.GetService<IFileLogger>().LogAndFlush("Download license from shifter called");
        InitConnInterface();
        fileId = -1;
        LicenseDownloadOpenRequest request = new LicenseDownloadOpenRequest(LicensePacketParser.INSTALLED_LICENSE_PATH);
        ServiceHelper.GetService<ICommunication>().SendTSIPPacket(request);
    }

    /// <summary>
    /// Returns true only when an upload open request was sent; empty input, JSON that cannot be
    /// parsed, or JSON without a serial or codes returns false, and the last two also show an
    /// invalid-license toast.
    /// </summary>
    public bool UploadLicenseContent(String licenseData)
    {
        ServiceHelper.GetService<IFileLogger>().LogAndFlush("licenseData length in UploadLicenseContent : " + (licenseData?.Length ?? 0));
        if (!String.IsNullOrEmpty(licenseData))
        {
            InitConnInterface();
            fileId = -1;
            try
            {
                DownloadEntitlementResponse licenseObject = JsonConvert.DeserializeObject<DownloadEntitlementResponse>(licenseData);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ licenseObject SN :  " + licenseObject.SerialNumber);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ licenseObject codes length : " + licenseObject.CodeList.Count);

                // Both a serial and at least one code are needed before anything is sent to the
                // device.
                if (!String.IsNullOrEmpty(licenseObject.SerialNumber) && licenseObject.CodeList.Count > 0)
                {
                    // Kept for the serial check when the open response arrives; the prefix is
                    // included in that comparison.
                    licenseSerial = "SN :  " + licenseObject.SerialNumber;
                    // Encoded as UTF-8 bytes, and this array's length sets when
                    // SendLicenseUploadBlock and ProcessBlockUploadResponse stop.
                    LicenseFileContent = Encoding.UTF8.GetBytes(licenseData);
                    LicenseUploadOpenRequest request = new LicenseUploadOpenRequest(LicensePacketParser.LICENSE_PATH);
                    ServiceHelper.GetService<ICommunication>().SendTSIPPacket(request);
                    return true;
                }
                else
                {
                    AlertUtil.Instance.ShowToast(ResourceLoader.Instance["invalid_license"]);
                }
            }
            catch (JsonException e)
            {
                AlertUtil.Instance.ShowToast(ResourceLoader.Instance["invalid_license"]);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("------ JSONException " + e.StackTrace);
            }
        }
        return false;
    }

    /// <summary>
    /// Hands the conversion entirely to the ICommonUtil service.
    /// </summary>
    public string GetValidLicenseJSON(string data)
    {
        return ServiceHelper.GetService<ICommonUtil>().ConvertLicenseData(data);
    }

    public void RemoveMFGLicenses()
    {
       
    }

    public void RemoveUserInstalledLicenses()
    {
       
    }

    private String licenseSerial;
    /// <summary>
    /// Tries each known response type in turn and handles only the first match; packets that match
    /// none are logged as a transfer error.
    /// </summary>
    public async void ProcessReceivedPacket(TSIPPacket packet)
    {
        if (LicenseUploadOpenRequest.IsValidResponse(packet))
        {
            // Spaces are stripped from both strings; the license side becomes "SN:" followed by
            // the serial, and Equals then compares the two strings exactly.
            String licenseSerialNumber = licenseSerial.Replace(" ", "");
            String responseSerialNumber = ConnectedDeviceSerialNumber.Replace(" ", "");

            ServiceHelper.GetService<IFileLogger>().LogAndFlush("TAG: LicenseUploadOpenRequest Serial number in license " + licenseSerial);
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("TAG: LicenseUploadOpenRequest ConnectedDeviceSerial number " + ConnectedDeviceSerialNumber.Trim());
            if (!String.IsNullOrEmpty(licenseSerial))
            {
                if (!licenseSerialNumber.Equals(responseSerialNumber))
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("TAG: LicenseUploadOpenRequest Serial number in license " + licenseSerialNumber);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("TAG: LicenseUploadOpenRequest ConnectedDeviceSerial number " + responseSerialNumber);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("TAG: LicenseUploadOpenRequest license installation failed due to mismatch of serial number");
                    // On a mismatch the user gets a failure snackbar and the progress indicator
                    // ends, and no blocks are written.
                    ProgressDelegate?.DynamicInvoke(ProgressType.SNACKBAR, ProgressState.DONE, ResourceLoader.Instance["license_installation"] + " " + ResourceLoader.Instance["failed"]);
                    ProgressDelegate?.DynamicInvoke(ProgressType.DOWNLOAD_PROGRESS, ProgressState.DONE, null);
                }
                else
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("TAG: LicenseUploadOpenRequest Serial number in license " + licenseSerialNumber);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("TAG: LicenseUploadOpenRequest ConnectedDeviceSerial number " + responseSerialNumber);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseUploadOpenRequest done.");
                    IsInstallLicenseRequestCalled = false;
                    ProcessOpenUploadResponse(packet);
                }
            }
            else {
                // Without a stored license serial, the upload goes ahead with no serial check.
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseUploadOpenRequest done.");
                IsInstallLicenseRequestCalled = false;
                ProcessOpenUploadResponse(packet);
            }
            
        }
        else if (LicenseUploadContentRequest.IsValidResponse(packet))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseUploadContentRequest valid response received.");
            ProcessBlockUploadResponse(packet);
        }
        else if (LicenseUploadCloseRequest.IsValidResponse(packet))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseUploadCloseRequest valid response received.");
            // Arms the install-response handler and the refresh-after-delete step before the
            // install requests go out.
            IsInstallLicenseRequestCalled = true;
            IsUpdateLicenseContent = true;
            //  Temporary workaround for a TSIP issue: a license installation request sent while queued is ignored.
            //  So we need to call InstallLicenseRequestPacket twice to make sure that it will get called.
            for (int i = 0; i < 2; i++)
            {
                ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new InstallLicenseRequestPacket(LICENSE_PATH));
                await Task.Delay(100);
            }
        }
        else if (InstallLicenseRequestPacket.IsValidResponse(packet))
        {
            // Because the flag is cleared after the first response it handles, any response to the
            // second install request is ignored.
            if (IsInstallLicenseRequestCalled)
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("InstallLicenseRequestPacket valid response received.");
                int index = 4;
                // Byte 4 of the response holds the install status code that
                // GetLicenseInstallationStatus maps to success or failure.
                int installationStatus = packet.GetByte(index);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("InstallLicenseRequestPacket, installation status : " + installationStatus);

                ProgressDelegate?.DynamicInvoke(ProgressType.SNACKBAR, ProgressState.DONE, ResourceLoader.Instance["license_installation"] + " " + (GetLicenseInstallationStatus(installationStatus) ? ResourceLoader.Instance["Success"] : ResourceLoader.Instance["Failed"]));
                // The temporary file is removed whatever the install result; the delete response
                // then drives the refresh.
                ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new DeleteFileRequest(LICENSE_PATH));
                IsInstallLicenseRequestCalled = false;
            }
        }
        else if(DeleteFileRequest.IsValidResponse(packet))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("DeleteFileRequest valid response received");
            int index = 4;
            int deleteStatus = packet.GetByte(index);
            // A delete status of 1 is logged as success and any other value as failure; the flow
            // continues either way.
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("--------- License file Deletion status " + ((deleteStatus == 1) ? "SUCCESS" : "FAILED"));
            // After an upload, re-reading the installed file refreshes the list. Otherwise, on iOS
            // only, the progress indicator is ended here.
            if (IsUpdateLicenseContent)
            {
                IsUpdateLicenseContent = false;
                DownloadLicenseFromShifter();
            }
            else if(DeviceInfo.Platform == DevicePlatform.iOS)
            {
                ProgressDelegate?.DynamicInvoke(ProgressType.DOWNLOAD_PROGRESS, ProgressState.DONE, null);
            }
        }
        else if (LicenseDownloadOpenRequest.IsValidResponse(packet))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseDownloadOpenRequest valid response received");
            ProcessDownloadOpenResponse(packet);
        }
        else if (LicenseDownloadContentRequest.IsValidResponse(packet))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseDownloadContentRequest valid response received");
            ProcessContentDownloadResponse(packet);
        }
        else if (LicenseDownloadCloseRequest.IsValidResponse(packet))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseDownloadCloseRequest valid response received");
            // The bound collection is emptied first so that it ends up holding only the entries
            // from this download.
            licenseList.Clear();

            // Earlier download results are stored as JSON under "License", keyed the same way as
            // the parsed models.
            string existingLicense = PreferenceManager.GetString("License", null);
            // NUL characters are stripped before parsing because the text may contain zero bytes
            // that are not part of the JSON.
            DownloadedLicenseData = DownloadedLicenseData.Replace("\0", "");
            var licenseModel = LicenseJsonParser.Parse(DownloadedLicenseData);
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseDownloadCloseRequest, licenseModelList count " + licenseModel.Count);
            if (existingLicense != null)
            {
                // For each key already stored, the new model takes the stored InsertedAt value; a
                // key seen for the first time keeps the parsed value.
                Dictionary<string, LicenseModel> existingLicenseModel = JsonConvert.DeserializeObject<Dictionary<string, LicenseModel>>(existingLicense, JsonSettings());
                foreach (var license in licenseModel)
                {
                    if (existingLicenseModel.ContainsKey(license.Key))
                    {
                        existingLicenseModel.TryGetValue(license.Key, out LicenseModel tempModel);
                        license.Value.InsertedAt = tempModel.InsertedAt;
                    }
                }
            }
            // The merged result replaces the stored JSON, so the next download compares against
            // this set.
            PreferenceManager.SetString("License", JsonConvert.SerializeObject(licenseModel));
            foreach (var license in licenseModel.Values)
            {
                licenseList.Add(license);
            }

            ServiceHelper.GetService<IFileLogger>().LogAndFlush("LicenseDownloadCloseRequest, licenseList count " + licenseList.Count);
            ProgressDelegate?.DynamicInvoke(ProgressType.DOWNLOAD_PROGRESS, ProgressState.DONE, null);
            // Sent after the list is filled and the progress indicator has been ended.
            licenseDownloadCompleteDelegate?.DynamicInvoke(true);
        }
        else
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("File transfer error");
        }
    }

    /// <summary>
    /// Codes 0 and 7 count as success, and every other value, including codes outside 0 to 7,
    /// counts as failure with the message "Failure".
    /// </summary>
    private bool GetLicenseInstallationStatus(int installationStatus)
    {
        String message = "Failure";
        bool installationResult = false;
        switch (installationStatus)
        {
            case 0:
                message = "License installation succeeded";
                installationResult = true;
                break;

            case 1:
                message = "Failed to access license file";
                break;

            case 2:
                message = "License file not found";
                break;

            case 3:
                message = "Error reading the license file";
                break;

            case 4:
                message = "Error parsing the license entries";
                break;

            case 5:
                message = "License file was empty";
                break;

            case 6:
                message = "Error writing the licenses";
                break;

            case 7:
                message = "License file is currently installing";
                installationResult = true;
                break;
        }
        ServiceHelper.GetService<IFileLogger>().LogAndFlush("--------- License Installation status " + message);
        return installationResult;
    }

    /// <summary>
    /// Response layout: status at byte 4, file id at bytes 5 to 8, offset at 9 to 12 and file name
    /// from 13. Only the file id is kept, and the offsets are reset for a fresh upload.
    /// </summary>
    private void ProcessOpenUploadResponse(TSIPPacket packet)
    {
        int index = 4;

        // status
        index++;

        // file id
        fileId = packet.GetUInt32(index);
        index += 4;

        // offset
        packet.GetUInt32(index);
        index += 4;

        // file name
        packet.ExtractString(index, index + 11, null);

        fileOffset = 0;
        lastFileOffsetRead = -1;

        // A file id of 0 stops the chain here, so no blocks are sent.
        if (fileId != 0)
        {
            SendLicenseUploadBlock();
        }
    }


    /// <summary>
    /// The device echoes the block offset and the number of bytes it took; their sum is the next
    /// offset. For a 300-byte file, responses at 0, 128 and 256 give 128, 256 and 300, and the last
    /// one triggers the close request.
    /// </summary>
    private void ProcessBlockUploadResponse(TSIPPacket packet)
    {
        int index = 4;

        // status
        index++;

        // file id
        fileId = packet.GetUInt32(index);
        index += 4;

        // offset
        fileOffset = packet.GetUInt32(index);
        index += 4;

        // set offset
        int bytes_read = packet.GetByte(index);
        fileOffset += bytes_read;
        ServiceHelper.GetService<IFileLogger>().LogAndFlush("--------- License file upload size sent " + fileOffset + " of " + LicenseFileContent.Length + " File id " + fileId);
        if (fileOffset < LicenseFileContent.Length)
        {
            SendLicenseUploadBlock();
        }
        else
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new LicenseUploadCloseRequest(fileId));
        }
    }

    /// <summary>
    /// Always sends the full 128-byte buffer. On the last block only the remaining bytes are copied
    /// and the rest stays zero, so a 300-byte file's third block at offset 256 carries 44 bytes
    /// followed by 84 zeros.
    /// </summary>
    private void SendLicenseUploadBlock()
    {
        int bytes_to_send = LicenseDataBlock.Length;
        if (LicenseFileContent.Length < fileOffset + LicenseDataBlock.Length)
        {
            bytes_to_send = (int)(LicenseFileContent.Length - fileOffset);
        }
        // Clearing first means leftover bytes from the previous block cannot pad a short final
        // block.
        Array.Clear(LicenseDataBlock, 0, LicenseDataBlock.Length);
        Array.ConstrainedCopy(LicenseFileContent, (int)fileOffset, LicenseDataBlock, 0, bytes_to_send);

        LicenseUploadContentRequest request = new LicenseUploadContentRequest(fileId, fileOffset, LicenseDataBlock);
        ServiceHelper.GetService<ICommunication>().SendTSIPPacket(request);
    }

    /// <summary>
    /// Response layout: status at byte 4, file id at bytes 5 to 8 and total file size at 9 to 12.
    /// The size bounds every later block request.
    /// </summary>
    private void ProcessDownloadOpenResponse(TSIPPacket packet)
    {
        int index = 4;

        // status
        index++;

        // file id
        fileId = packet.GetUInt32(index);
        index += 4;

        // file size
        totalDownloadSize = packet.GetUInt32(index);
        index += 4;

        fileOffset = 0;
        DownloadedLicenseData = "";

        // if the file doesn't exist the file id will be 0
        if (fileId == 0)
        {
            PreferenceManager.SetString("License", null);
            TsipResponseDelegate?.DynamicInvoke(true);
        }
        else
        {
            SendLicenseDownloadBlock();
        }
    }

    /// <summary>
    /// Requests 128 bytes or whatever remains. For a 300-byte file the requests are 128 at 0, 128
    /// at 128 and 44 at 256. The value fits the byte cast because it never exceeds the buffer
    /// length.
    /// </summary>
    private void SendLicenseDownloadBlock()
    {
        int bytes_to_request = LicenseDataBlock.Length;
        if (totalDownloadSize < fileOffset + LicenseDataBlock.Length)
        {
            bytes_to_request = (int)(totalDownloadSize - fileOffset);
        }
        Array.Clear(LicenseDataBlock, 0, LicenseDataBlock.Length);
        LicenseDownloadContentRequest request = new LicenseDownloadContentRequest(fileId, fileOffset, (byte)bytes_to_request);
        ServiceHelper.GetService<ICommunication>().SendTSIPPacket(request);
    }

    /// <summary>
    /// Response layout: status at byte 4, file id at 5 to 8, block offset at 9 to 12, byte count at
    /// 13 and data from byte 14. The next request starts at offset plus count.
    /// </summary>
    private void ProcessContentDownloadResponse(TSIPPacket packet)
    {
        int index = 4;

        // status
        index++;

        // file id
        fileId = packet.GetUInt32(index);
        index += 4;

        // offset
        fileOffset = packet.GetUInt32(index);
        index += 4;

        // bytes read
        int bytes_read = packet.GetByte(index++);

        // copy the data payload to our output buffer
        byte[] fileContentData = packet.DataBuffer.ToArray();
        // If a response for the same offset arrives twice, the second is not appended, but the
        // offset still advances by its byte count.
        if (fileOffset != lastFileOffsetRead)
        {
            //  Copy read bites to LicenseDataBlock
            Array.ConstrainedCopy(fileContentData, index, LicenseDataBlock, 0, bytes_read);
            // Each byte becomes the char with the same code from 0 to 255, so the string gets one
            // char per received byte. The Unicode encode and decode then gives back those same
            // chars.
            char[] licenseChars = new char[bytes_read];
            for (int i=0; i< bytes_read; i++)
            {
                licenseChars[i] = Convert.ToChar(LicenseDataBlock[i]);
            }
            byte[] encodedBytes = Encoding.Unicode.GetBytes(licenseChars);
            string decodedString = Encoding.Unicode.GetString(encodedBytes, 0, encodedBytes.Length);

            //  Append read license chunk to DownloadedLicenseData variable
            DownloadedLicenseData += decodedString;
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("--------- License file download size read " + (fileOffset + bytes_read) + " of " + totalDownloadSize + " File id " + fileId);
        }
        lastFileOffsetRead = fileOffset;
        fileOffset += bytes_read;

        // Stops once the offset reaches the size from the open response and closes the file, whose
        // response triggers parsing.
        if (fileOffset < totalDownloadSize)
        {
            SendLicenseDownloadBlock();
        }
        else
        {
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(new LicenseDownloadCloseRequest(fileId));
        }
    }

    /// <summary>
    /// Used when reading the stored license dictionary; null and default-valued members are
    /// skipped.
    /// </summary>
    public static JsonSerializerSettings JsonSettings()
    {
        return new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };
    }

    /// <summary>
    /// Must be set before an upload open response arrives, because that handler strips spaces from
    /// this value.
    /// </summary>
    public void SetConnectedDeviceSerialNumber(string connectedDeviceSerialNumber)
    {
        ConnectedDeviceSerialNumber = connectedDeviceSerialNumber;
    }

    /// <summary>
    /// Invoked with true after a completed download has filled the license list.
    /// </summary>
    private System.Delegate licenseDownloadCompleteDelegate;
    public void SetLicenseDownloadCompleteDelegate(System.Delegate licenseDownloadCompleteDelegate)
    {
        this.licenseDownloadCompleteDelegate = licenseDownloadCompleteDelegate;
    }
}
