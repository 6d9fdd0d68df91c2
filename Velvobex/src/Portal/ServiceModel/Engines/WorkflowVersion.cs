namespace Velvobex.Portal.ServiceModel.Engines
{
    /// <summary>The id and version of a loaded workflow definition.</summary>
    public class WorkflowVersion
    {
        public string Id { get; set; }
        public int Version { get; set; }
    }
}
