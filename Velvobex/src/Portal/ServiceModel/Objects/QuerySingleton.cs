namespace Velvobex.Portal.ServiceModel.Objects
{
    /// <summary>A query answer holding one item.</summary>
    public class QuerySingleton<T>
    {
        public T Item { get; set; }
    }
}
