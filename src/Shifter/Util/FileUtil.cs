/*
 * Reads and writes files through the platform file explorer service, which returns a stream for a
 * uri in "r" or "w" mode. The text readers check the content for a marker and return null when it
 * is missing. ReadImageFile decodes a model name and a packed version from fixed offsets in a .img
 * header. WriteToFile keeps one writer in a field across calls, so a transfer is a series of calls
 * on one uri ending with closeFile set, after which the file is rewritten without blank lines.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using ShifterApp.Helpers;
using Shifter.Models;
using Shifter.DependencyInterface;
using Microsoft.Maui.Controls;
using System.Text.RegularExpressions;

namespace Shifter.Util
{
    public class FileUtil
    {
        public const string FILE_EXTENSION = "FILE_EXTENSION";
        public const string AP_CONFIG_FILE_EXT = "cfg";
        public const string VDB_FILE_EXT = "vdb";
        public const string LICENSE_FILE_EXT = "license";

        private static FileUtil instance = null;
        /// <summary>
        /// Created on first access and reused by every later caller.
        /// </summary>
        public static FileUtil Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FileUtil();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns null unless the first line starts with {"sn; otherwise joins that line and every
        /// later non-empty line with no separator, so line breaks are dropped from the result.
        /// </summary>
        public string ReadFile(string uri)
        {
            string readText = "";
            using (StreamReader reader = new StreamReader(
                ServiceHelper.GetService<IFileExplorer>().GetStream(uri, "r")
                ))
            {
                string line = reader.ReadLine();

                if (null == line || !line.StartsWith("{\"sn"))
                {
                    return null;
                }

                readText += line;

                while ((line = reader.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        readText += line;
                    }
                }
            }

            return readText;
        }

        private static int HEADER_OFFSET_COMPRESSED_VERSION = 84;
        private static int HEADER_OFFSET_PRODUCT_NAME = 20;

        /// <summary>
        /// Returns null for any name not ending in .img; the name is checked, not the uri.
        /// </summary>
        public HardwareInfo ReadImageFile(string uri, string name)
        {
            HardwareInfo imageInfo = null;

            if (name.EndsWith(".img"))
            {
                using (StreamReader filestream = new StreamReader(
                ServiceHelper.GetService<IFileExplorer>().GetStream(uri, "r")
                ))
                {
                    byte[] imageData = null;

                    using (var memstream = new MemoryStream())
                    {
                        filestream.BaseStream.CopyTo(memstream);
                        imageData = memstream.ToArray();
                    }

                    int count = 0;

                    // The product name is at most 8 bytes from offset 20 and ends early at the
                    // first zero byte, e.g. the bytes for "AB" followed by 0 give count 2.
                    while (count < 8)
                    {
                        if (imageData[HEADER_OFFSET_PRODUCT_NAME + count] == 0)
                        {
                            break;
                        }
                        count = count + 1;
                    }

                    imageInfo = new HardwareInfo();
                    imageInfo.hardwareModel = Encoding.UTF8.GetString(imageData, HEADER_OFFSET_PRODUCT_NAME, count);

                    int versionComp = BitConverter.ToInt32(imageData, HEADER_OFFSET_COMPRESSED_VERSION);

                    imageInfo.MajorVersion = (versionComp >> 24) & 0xFF;
                    imageInfo.MinorVersion = (versionComp >> 16) & 0xFF;
                    imageInfo.VersionBuild = (versionComp >> 6) & 0x3FF;
                    imageInfo.VersionType = ((versionComp) & 0x3F) % 10;

                    imageInfo.VersionName = string.Format("{0:D1}", imageInfo.MajorVersion) + "." +
                    string.Format("{0:D3}", imageInfo.MinorVersion) + "." +
                    string.Format("{0:D3}", imageInfo.VersionBuild) + "." +
                    string.Format("{0:D1}", imageInfo.VersionType);
                }
            }

            return imageInfo;
        }

        public double ConvertBytesToMegabytes(long bytes)
        {
            // Float division, e.g. 1572864 bytes gives 1.5.
            return (bytes / 1024f) / 1024f;
        }

        /// <summary>
        /// Accepts the file when either its uri or its name ends in .vdb or .cfg and reads it whole
        /// in 1024-char chunks. It returns the trimmed text only if that text contains both "endc"
        /// and "vms"; every other case returns null.
        /// </summary>
        public string ReadAPFile(PickedItemDetails pickedFile)
        {
            StringBuilder vdbBuilder = new StringBuilder();
            char[] buffer = new char[1024];

            if (pickedFile.FileUri.EndsWith(".vdb") || pickedFile.FileName.EndsWith(".vdb") || pickedFile.FileUri.EndsWith(".cfg") || pickedFile.FileName.EndsWith(".cfg"))
            {
                using (StreamReader reader = new StreamReader(
                ServiceHelper.GetService<IFileExplorer>().GetStream(pickedFile.FileUri, "r")
                ))
                {
                    while (reader.Peek() >= 0)
                    {
                        buffer = new char[1024];
                        int charsRead = reader.Read(buffer, 0, buffer.Length);
                        vdbBuilder.Append(buffer, 0, charsRead);
                    }
                }

                if (vdbBuilder.ToString().Contains("endc") && vdbBuilder.ToString().Contains("vms"))
                {
                    return vdbBuilder.ToString().Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// Stays open between WriteToFile calls; null means the next call opens a fresh stream.
        /// </summary>
        StreamWriter sWriter;
        public void WriteToFile(string uri, byte[] data, bool closeFile, int bytesToWrite)
        {
            try
            {
                // The uri is used only to open the writer here and to clean up on close, so while
                // a writer is open the uri of later calls is ignored.
                if (sWriter == null)
                {
                    sWriter = new StreamWriter(
                    ServiceHelper.GetService<IFileExplorer>().GetStream(uri, "w")
                    );
                }

                // Skips the first 3 bytes of data and turns each of the next bytesToWrite bytes
                // into one char by value; slots past bytesToWrite stay '\0' and are removed by the
                // filter below.
                char[] chars = new char[data.Length - 3];
                for (int i = 0; i < bytesToWrite; i++)
                {
                    chars[i] = Convert.ToChar(data[i + 3]);
                }

                byte[] unicodeBytes = Encoding.Unicode.GetBytes(chars);

                var contents = Encoding.Unicode.GetString(unicodeBytes, 0, unicodeBytes.Length);
                if (!string.IsNullOrEmpty(contents))
                {
                    // Keeps only word characters, whitespace, '.', '@', ':', '"', '+' and '-'; a
                    // match running past one second throws and lands in the catch.
                    contents = Regex.Replace(contents, @"[^\w\.@: \s""+\-]", "", RegexOptions.None, TimeSpan.FromSeconds(1));
                    sWriter.Write(contents);
                }
                // The writer must be flushed and released before RemoveBlankLines reads the same
                // file back and rewrites it.
                if (closeFile)
                {
                    sWriter.Flush();
                    sWriter.Dispose();
                    sWriter = null;
                    RemoveBlankLines(uri);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only. The caller gets no failure signal; the unfinished file's
                // writer is closed so that the next transfer starts a file of its own.
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("Error : " + ex.Message);
                sWriter?.Dispose();
                sWriter = null;
            }
        }

        /// <summary>
        /// Loads every non-empty line into memory, then reopens the uri for writing and writes them
        /// back with WriteLine; a failure is logged with its stack trace and not rethrown.
        /// </summary>
        void RemoveBlankLines(string configFileUri)
        {
            try
            {
                List<string> lines = new List<string>();
                using (StreamReader reader = new StreamReader(
                ServiceHelper.GetService<IFileExplorer>().GetStream(configFileUri, "r")
                ))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            lines.Add(line);
                        }
                    }
                }
                using (StreamWriter writer = new StreamWriter(
                ServiceHelper.GetService<IFileExplorer>().GetStream(configFileUri, "w")
                ))
                {
                    foreach (string line in lines)
                    {
                        writer.WriteLine(line);
                    }
                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("Error : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Integer division truncates, e.g. 1536 gives "1 KB" and 5000000 gives "4 MB"; sizes of 1
        /// MB and above are always shown in MB.
        /// </summary>
        string ConvertBytesToSpecificFormat(long size)
        {
            const int scale = 1024;
            if (size < scale)
            {
                return (size).ToString() + " " + "B";
            }
            else if (size / scale < scale)
            {
                return (size / scale).ToString() + " " + "KB";
            }
            else
            {
                return (size / (scale * scale)).ToString() + " " + "MB";
            }
        }

        /// <summary>
        /// Only FILE_TYPE_AP_CONFIG maps to "cfg"; every other type gets an empty string.
        /// </summary>
        public string GetFileExtension(FileType fileType)
        {
            string ext = "";
            if (fileType == FileType.FILE_TYPE_AP_CONFIG)
            {
                ext = AP_CONFIG_FILE_EXT;
            }
            
            return ext;
        }
    }
}
