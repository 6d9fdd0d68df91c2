/*
 * Contract for an engine that starts and stops, runs jobs at once or after a delay, and manages
 * named recurring schedules, both for BaseJob instances and for workflows identified by customer
 * and workflow ids.
 */
using System.Linq.Expressions;
using Velvobex.Portal.ServiceModel.Domain.Workflow;
using TimeZoneInfo = System.TimeZoneInfo;

namespace Velvobex.Portal.ServiceModel.Engines;

public interface IHangfireEngine
{
    Task Start(CancellationToken token = default);
    Task Stop(CancellationToken cancellationToken = default);
    /// <summary>
    /// The cron expression comes as a Func&lt;string&gt; rather than a fixed string, and the time
    /// zone is optional.
    /// </summary>
    void Schedule(string name, Func<string> cronExpression, BaseJob job, string queue, TimeZoneInfo? timeZone = null);
    string Queue<T>(T job, bool disableConcurrent = false) where T : BaseJob;
    string Schedule<T>(T job, TimeSpan delay) where T : BaseJob;
    string Queue(Guid customerId, Guid workflowId, string workflowName, string queueName, TimeSpan? delay, params string[] arguments);
    void ScheduleWorkflow(Guid customerId, Guid workflowId, string name, string schedule, string workflowName, string queueName, params string[] arguments);
    void RemoveScheduledWorkflow(string name);
}
