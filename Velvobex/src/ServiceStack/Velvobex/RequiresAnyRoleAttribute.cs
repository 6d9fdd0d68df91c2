namespace ServiceStack.Velvobex;

/// <summary>The signed-in user needs at least one of the roles.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public class RequiresAnyRoleAttribute : AuthenticateAttribute
{
    public RequiresAnyRoleAttribute(params string[] roles)
    {
        RequiredRoles = roles.ToList();
        Priority = (int)RequestFilterPriority.RequiredRole;
    }

    public List<string> RequiredRoles { get; set; }
}
