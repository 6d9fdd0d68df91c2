namespace Velvobex.Portal.ServiceModel.Objects
{
    /// <summary>An answer holding one value.</summary>
    public class ScalarResponse<T>
    {
        public T Value { get; set; }
    }
}
