namespace ServiceStack.Velvobex;

/// <summary>The request needs a signed-in user (or the named provider, e.g. a device identifier).</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public class AuthenticateAttribute : Attribute
{
    public AuthenticateAttribute() { }
    public AuthenticateAttribute(string provider) { Provider = provider; }

    public string Provider { get; set; }
    public int Priority { get; set; } = (int)RequestFilterPriority.Authenticate;
}
