using Shifter.DependencyInterface;
using Shifter.Util;

namespace ShifterApp.Utils;

/// <summary>
/// Writes the diagnostic log to the app's log folder and mails it to support. When the log grows
/// past Constants.MaxFileSize it becomes the old log and a new one is started.
/// </summary>
public class FileLoggerImpl : IFileLogger
{
    private static readonly object LockObj = new object();

    private static string LogFolder => Path.Combine(FileSystem.AppDataDirectory, Constants.LOG_FOLDER_NAME);

    public bool CanSendMail()
    {
        return Email.Default.IsComposeSupported;
    }

    /// <summary>
    /// The mail carries one file: the old log followed by the current one, cut to its last
    /// Constants.MAXFILESIZE bytes.
    /// </summary>
    public async void EmailDiagnosticAsync()
    {
        string mailFile = Path.Combine(LogFolder, Constants.FILENAME);
        lock (LockObj)
        {
            Directory.CreateDirectory(LogFolder);
            byte[] logs = new[] { Constants.OldLogFileName, Constants.CurrentLogFileName }.Select(name => Path.Combine(LogFolder, name))
                .Where(File.Exists).SelectMany(File.ReadAllBytes).ToArray();
            File.WriteAllBytes(mailFile, logs.Skip(Math.Max(0, logs.Length - Constants.MAXFILESIZE)).ToArray());
        }
        var message = new EmailMessage(Constants.MAIL_SUBJECT, Constants.MAIL_TEXT, Constants.SUPPORT_MAIL);
        message.Attachments.Add(new EmailAttachment(mailFile));
        await Email.Default.ComposeAsync(message);
    }

    public void LogAndFlush(string log)
    {
        lock (LockObj)
        {
            Directory.CreateDirectory(LogFolder);
            string current = Path.Combine(LogFolder, Constants.CurrentLogFileName);
            if (File.Exists(current) && new FileInfo(current).Length > Constants.MaxFileSize)
            {
                File.Move(current, Path.Combine(LogFolder, Constants.OldLogFileName), true);
            }
            File.AppendAllText(current, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + log + Environment.NewLine);
        }
    }

    public void LogAndFlush(Exception log)
    {
        LogAndFlush(log.ToString());
    }
}
