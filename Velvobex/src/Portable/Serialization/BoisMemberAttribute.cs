namespace Velvobex.Portable.Serialization
{
    /// <summary>
    /// Marks whether the binary serializer writes a member, and from which format versions on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class BoisMemberAttribute : Attribute
    {
        public BoisMemberAttribute(bool included) { Included = included; }
        public BoisMemberAttribute(string version) : this(new[] { version }) { }
        public BoisMemberAttribute(string[] versions) { Included = true; Versions = versions; }

        public bool Included { get; }
        public string[] Versions { get; } = Array.Empty<string>();
    }
}
