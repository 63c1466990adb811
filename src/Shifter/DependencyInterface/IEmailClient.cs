/*
 * Sends an Email model; CanSendEmail lets callers check availability before sending.
 */
using Email = Shifter.Models.Email;

namespace Shifter.DependencyInterface
{
    public interface IEmailClient
    {
        void SendMail(Email mail);
        bool CanSendEmail { get; }
    }
}
