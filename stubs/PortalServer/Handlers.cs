// Part of the stand-in for the portal's API server: what the area handlers share — the handler
// contract, a file answer, and the server-sent event stream the app listens to.
using System.Collections.Concurrent;
using System.Threading.Channels;
using ServiceStack.Text;

namespace Velvobex.PortalServer;

/// <summary>
/// Answers the requests of one area that no convention answers. Every class of the server that
/// implements it is made with the Store and asked, in turn, before the conventions.
/// </summary>
public interface IHandler
{
    /// <summary>True with the answer (null for an empty 204) when the request is one this handler answers.</summary>
    bool TryAnswer(object request, SeedUser user, out object answer);
}

/// <summary>
/// Gives the list rule the rows of a model for a request, before it filters, sorts and pages them:
/// the store's rows narrowed (to what a user may see, by a filter no property is named like) or rows
/// joined from other records. Every class of the server that implements it is asked in turn.
/// </summary>
public interface IRows
{
    /// <summary>The rows of model m to answer the request from; the given rows where the request is not one of this class's.</summary>
    IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows);
}

/// <summary>The answers handlers build.</summary>
public static class Answers
{
    /// <summary>The rows as a whole list: all of them, with their count.</summary>
    public static Velvobex.Portal.ServiceModel.Objects.QueryList<T> List<T>(IEnumerable<T> rows)
    {
        var results = rows.ToList();
        return new() { Results = results, Total = results.Count };
    }
}

/// <summary>An answer sent as the file's own bytes (a picture, a document) rather than as JSON.</summary>
public record FileAnswer(byte[] Bytes, string ContentType, string FileName = null);

/// <summary>
/// The event stream at api/event-stream?channel=a,b: each listener gets the messages published to its
/// channels as server-sent events "{channel}@cmd.{MessageType} {json}", as the app's EventSource reads them.
/// </summary>
public class EventStream
{
    private readonly ConcurrentDictionary<Channel<string>, string[]> _listeners = new();

    public void Publish(string channel, object message)
    {
        var data = $"{channel}@cmd.{message.GetType().Name} {JsonSerializer.SerializeToString(message, message.GetType())}";
        foreach (var (listener, channels) in _listeners)
            if (channels.Contains(channel, StringComparer.OrdinalIgnoreCase))
                listener.Writer.TryWrite(data);
    }

    public async Task Listen(HttpContext ctx)
    {
        var channels = $"{ctx.Request.Query["channel"]},{ctx.Request.Query["channels"]}".Split(',', StringSplitOptions.RemoveEmptyEntries);
        var listener = Channel.CreateUnbounded<string>();
        _listeners[listener] = channels;
        try
        {
            ctx.Response.ContentType = "text/event-stream";
            ctx.Response.Headers.CacheControl = "no-cache";
            await ctx.Response.WriteAsync($"data: {string.Join(",", channels)}@cmd.onConnect {{}}\n\n", ctx.RequestAborted);
            await ctx.Response.Body.FlushAsync(ctx.RequestAborted);
            await foreach (var data in listener.Reader.ReadAllAsync(ctx.RequestAborted))
            {
                await ctx.Response.WriteAsync($"data: {data}\n\n", ctx.RequestAborted);
                await ctx.Response.Body.FlushAsync(ctx.RequestAborted);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            _listeners.TryRemove(listener, out _);
        }
    }
}
