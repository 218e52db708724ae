/*
 * Plain value struct; an unset instance has CanComposeMail false and all strings null.
 */
namespace CydeRio
{
    public struct MailDescription
    {
        public bool CanComposeMail;
        public string EmailAddress;
        public string EmailSubject;
        public string EmailText;
        public string MessageText;
    }
}
