/*
 * Identifies a survey, its customer and the user needing a full sync.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    public interface ISurveyRequiringFullSyncMessage
    {
        string Id { get; }

        string CustomerId { get; }

        Guid UserId { get;  }
    }
}
