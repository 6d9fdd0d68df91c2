/*
 * Runs, loads, validates and unloads workflow definitions, publishes events to them, and starts or
 * stops the engine.
 */
namespace Velvobex.Portal.ServiceModel.Engines;

public interface IWorkflowEngine
{
    /// <summary>
    /// TData must be a class with a parameterless constructor; data defaults to null, and the
    /// returned string identifies the started run.
    /// </summary>
    Task<string> RunWorkflow<TData>(string workflowId, TData data = null)
        where TData : class, new();

    Task RunWorkflow(CancellationToken token, string jobType);

    void PublishEvent(string eventName, string eventKey,
        object eventData, DateTime? effectiveDate = default(DateTime?));

    Task Start( CancellationToken token = default );
    Task Stop( CancellationToken cancellationToken = default );

    Task LoadWorkflow(string definition);
    Task UnloadWorkflow(string id, int version);
    string[] GetWorkflows(string prefix);
    Task ValidateWorkflow( string definition );
    WorkflowVersion GetWorkflowId(string definition);
}
