/*
 * Describes creating an event on an object, with its id and notes.
 */
namespace Velvobex.Portal.ServiceModel.Objects
{
    public interface ICreateEvent
    {
        string ObjectId { get; set; }

        string Event { get; set; }

        string Notes { get; set; }

        string EventId { get; set; }
    }
}
