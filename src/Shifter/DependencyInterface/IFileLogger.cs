/*
 * Logs strings or exceptions with a flush, and can email the diagnostic log.
 */
using System;

namespace Shifter.DependencyInterface
{
    public interface IFileLogger
    {
        bool CanSendMail();
        void EmailDiagnosticAsync();
        void LogAndFlush(string log);
        void LogAndFlush(Exception log);
    }
}
