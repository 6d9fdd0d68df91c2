namespace Velvobex.Portal.ServiceModel.Objects
{
    /// <summary>The names and values of an enumeration.</summary>
    public class EnumValuesResponse
    {
        public Dictionary<string, int> Values { get; set; } = new();
    }
}
