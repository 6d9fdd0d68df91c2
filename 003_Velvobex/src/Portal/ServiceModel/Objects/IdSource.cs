namespace Velvobex.Portal.ServiceModel.Objects
{
    /// <summary>Base of everything that is addressed by an id.</summary>
    public abstract class IdSource<T>
    {
        public T Id { get; set; }
    }
}
