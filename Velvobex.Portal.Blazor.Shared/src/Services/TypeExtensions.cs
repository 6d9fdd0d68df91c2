namespace Velvobex.Portal.Blazor.Shared.Services
{
    public static class TypeExtensions
    {
        /// <summary>Whether type derives from (or is) a closed form of the open generic type, e.g. Base&lt;&gt;.</summary>
        public static bool IsSubclassOfRawGeneric(this Type type, Type generic)
        {
            for (var current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                var raw = current.IsGenericType ? current.GetGenericTypeDefinition() : current;
                if (raw == generic)
                    return true;
            }
            return false;
        }
    }
}
