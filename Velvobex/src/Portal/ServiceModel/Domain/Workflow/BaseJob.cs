/*
 * Abstract base for jobs: subclasses implement Execute, and the Scope property is left out of JSON
 * serialization.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Velvobex.Portal.ServiceModel.Domain.Workflow;

public abstract class BaseJob
{
    [JsonIgnore]
    public IServiceScope? Scope { get; set; }

    public abstract void Execute(object? context);
}
