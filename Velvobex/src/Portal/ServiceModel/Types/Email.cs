namespace Velvobex.Portal.ServiceModel.Types
{
    /// <summary>An email address the mail service sends to.</summary>
    public class Email
    {
        public string Address { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>A file the mail service attaches to an email.</summary>
    public class Attachment
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
    }
}
