namespace Velvobex.Portal.ServiceModel.Objects
{
    /// <summary>
    /// Base of everything that is addressed by an id. Id is virtual: a model that declares its own
    /// Id overrides it, so each model has one.
    /// </summary>
    public abstract class IdSource<T>
    {
        public virtual T Id { get; set; }
    }
}
