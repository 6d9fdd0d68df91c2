namespace Velvobex.Portal.ServiceModel.Messages
{
    /// <summary>The signed-in user a message is handled for; filled by the server, never sent.</summary>
    public class UserContext
    {
        public string UserId { get; set; }
        public string CustomerId { get; set; }
        public List<string> Roles { get; set; } = new();
    }
}
