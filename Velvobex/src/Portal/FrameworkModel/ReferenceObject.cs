namespace Velvobex.Portal.FrameworkModel.Services
{
    /// <summary>A reference to another record by its id and name, e.g. for a picker.</summary>
    public class ReferenceObject
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
