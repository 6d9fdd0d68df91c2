namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    /// <summary>A survey sent to a user for review.</summary>
    public interface ISurveySentForReviewMessage
    {
        string Id { get; }

        string CustomerId { get; }

        Guid UserId { get; }
    }
}
