using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.FrameworkModel
{
}

namespace Velvobex.Portal.FrameworkModel.Queries
{
    /// <summary>A request whose answer is a TResponse; the client infers its result type from it.</summary>
    public interface IQuery<TResponse>
    {
    }

    /// <summary>A query answered for the signed-in user; the server fills the context.</summary>
    public interface IUserBoundQuery<TResponse> : IQuery<TResponse>, IUserBoundMessage
    {
    }
}

namespace Velvobex.Portal.FrameworkModel.Messages
{
    public interface IMessage
    {
    }
}

namespace Velvobex.Portal.FrameworkModel.Commands
{
    public interface ICommand
    {
    }
}

namespace Velvobex.Portal.FrameworkModel.Events
{
    public interface IEvent
    {
        string Id { get; set; }
        int Version { get; set; }
        DateTimeOffset TimeStamp { get; set; }
    }
}
