/*
 * Exposes a string id; ServiceStack's Ignore keeps it out of persistence.
 */
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Objects
{
    public interface IIdSource
    {
        [Ignore]
        string StringId { get; }
    }
}
