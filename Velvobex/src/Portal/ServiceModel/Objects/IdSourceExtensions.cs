namespace Velvobex.Portal.ServiceModel.Objects
{
    public static class IdSourceExtensions
    {
        /// <summary>The ids of the given models, in their order.</summary>
        public static IEnumerable<string> GetIds(this IEnumerable<IIdSource> items) => items.Select(i => i.StringId);
    }
}
