namespace Velvobex.Portal.ServiceModel.Objects
{
    /// <summary>A page of query results with the total count across all pages.</summary>
    public class QueryList<T>
    {
        public List<T> Results { get; set; } = new();
        public int Offset { get; set; }
        public long Total { get; set; }
    }
}
