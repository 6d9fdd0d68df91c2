using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using FluentValidation;
using ServiceStack.Text;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Infrastructure;

/// <summary>
/// Sends request DTOs to the portal's API as JSON. The path comes from the DTO's [Route] for the
/// verb, with its {Name} placeholders filled from the DTO; the other values of a GET or DELETE go
/// in the query string and a POST sends the DTO as its body. A DTO without a route for the verb
/// goes to /json/reply/{TypeName}. A non-2xx answer throws a WebServiceException filled from the
/// ResponseStatus in the body.
/// </summary>
public class JsonHttpClient
{
    private static readonly Regex Placeholder = new(@"\{(\w+)\*?\}", RegexOptions.Compiled);

    private readonly HttpClient _http;
    private readonly IServiceProvider _services;

    public JsonHttpClient(string baseAddress, string apiPath) : this(baseAddress, apiPath, new HttpClientHandler(), null)
    {
    }

    public JsonHttpClient(string baseAddress, string apiPath, HttpMessageHandler handler, IServiceProvider sp)
    {
        BaseUri = baseAddress.TrimEnd('/') + "/" + (string.IsNullOrEmpty(apiPath) ? "" : apiPath.Trim('/') + "/");
        _services = sp;
        _http = new HttpClient(handler) { BaseAddress = new Uri(BaseUri) };
        _http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
    }

    /// <summary>The service root, ending in a slash.</summary>
    public string BaseUri { get; }

    public Task<TResponse> GetAsync<TResponse>(IQuery<TResponse> request) => SendAsync<TResponse>(HttpMethod.Get, request, null);

    public Task<TResponse> GetAsync<TResponse>(object request) => SendAsync<TResponse>(HttpMethod.Get, request, null);

    public Task<TResponse> GetAsync<TResponse>(object request, NameValueCollection queryArgs) =>
        SendAsync<TResponse>(HttpMethod.Get, request, queryArgs);

    public Task<TResponse> GetAsync<TRequest, TResponse>() where TRequest : new() => GetAsync<TRequest, TResponse>(new TRequest());

    public Task<TResponse> GetAsync<TRequest, TResponse>(TRequest request) => SendAsync<TResponse>(HttpMethod.Get, request, null);

    /// <summary>Gets a JSON object from a relative or absolute url; the task is a Task of Dictionary&lt;string, object&gt;.</summary>
    public Task GetAsync(string relativeOrAbsoluteUrl) =>
        ReadAsync<Dictionary<string, object>>(new HttpRequestMessage(HttpMethod.Get, relativeOrAbsoluteUrl.TrimStart('/')));

    public Task<TResponse> PostAsync<TResponse>(IQuery<TResponse> request) => SendAsync<TResponse>(HttpMethod.Post, request, null);

    public Task<object> PostAsync(object request) => SendAsync<object>(HttpMethod.Post, request, null);

    public Task<TResponse> PostAsync<TResponse>(object request) => SendAsync<TResponse>(HttpMethod.Post, request, null);

    public Task<TResponse> PostAsync<TRequest, TResponse>(TRequest request) => SendAsync<TResponse>(HttpMethod.Post, request, null);

    public Task<TResponse> PostAsync<TRequest, TResponse>(string relativeUrl, TRequest request) =>
        ReadAsync<TResponse>(new HttpRequestMessage(HttpMethod.Post, relativeUrl.TrimStart('/')) { Content = JsonBody(request) });

    public Task DeleteAsync(object request) => SendAsync<object>(HttpMethod.Delete, request, null);

    /// <summary>The absolute url that GETs the request, e.g. for an img or video source.</summary>
    public string GetUrl(object request) => BaseUri + RelativeUrl(HttpMethod.Get, request, null);

    /// <summary>
    /// Reads "key=value&amp;key=value" filters, keeps the keys that select accepts and names them
    /// with keyMap, as extra query arguments.
    /// </summary>
    public NameValueCollection GetAdditionalParameters(string filters, Func<string, bool> select, Func<string, string> keyMap)
    {
        var result = new NameValueCollection();
        if (string.IsNullOrWhiteSpace(filters))
            return result;

        var parsed = HttpUtility.ParseQueryString(filters);
        foreach (var key in parsed.AllKeys.Where(k => k != null && select(k)))
            result.Add(keyMap(key), parsed[key]);
        return result;
    }

    /// <summary>Runs the request's validator without sending it; throws as the server would on failure.</summary>
    public async Task Validate<T>(T request)
    {
        if (_services?.GetService(typeof(IValidator<T>)) is not IValidator<T> validator)
            return;

        var result = await validator.ValidateAsync(request);
        if (result.IsValid)
            return;

        var status = new ResponseStatus(result.Errors[0].ErrorCode, result.Errors[0].ErrorMessage)
        {
            Errors = result.Errors.Select(e => new ResponseError { ErrorCode = e.ErrorCode, FieldName = e.PropertyName, Message = e.ErrorMessage }).ToList()
        };
        throw new WebServiceException(status.Message) { StatusCode = 400, StatusDescription = "Bad Request", ResponseStatus = status };
    }

    public Task<byte[]> GetByteArrayAsync(string url) => _http.GetByteArrayAsync(url);

    private Task<TResponse> SendAsync<TResponse>(HttpMethod method, object request, NameValueCollection queryArgs)
    {
        var message = new HttpRequestMessage(method, RelativeUrl(method, request, queryArgs));
        if (method == HttpMethod.Post)
            message.Content = JsonBody(request);
        return ReadAsync<TResponse>(message);
    }

    private static HttpContent JsonBody(object request) =>
        new StringContent(JsonSerializer.SerializeToString(request, request.GetType()), Encoding.UTF8, "application/json");

    /// <summary>The path of the request below the service root, with its query string.</summary>
    private static string RelativeUrl(HttpMethod method, object request, NameValueCollection queryArgs)
    {
        var type = request.GetType();
        var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<IgnoreDataMemberAttribute>() == null)
            .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        var values = properties.ToDictionary(p => p.Key, p => p.Value.GetValue(request), StringComparer.OrdinalIgnoreCase);

        var route = type.GetCustomAttributes<RouteAttribute>(true)
            .Where(r => r.Matches(method.Method))
            .OrderByDescending(r => Placeholder.Matches(r.Path).All(m => values.TryGetValue(m.Groups[1].Value, out var v) && v != null))
            .FirstOrDefault();

        var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var path = route == null
            ? "json/reply/" + type.Name
            : Placeholder.Replace(route.Path, m =>
            {
                used.Add(m.Groups[1].Value);
                return values.TryGetValue(m.Groups[1].Value, out var v) && v != null ? Uri.EscapeDataString(ToQueryValue(v)) : "";
            }).TrimStart('/');

        var query = new List<string>();
        if (method != HttpMethod.Post)
        {
            query.AddRange(values.Where(kv => !IsEmpty(properties[kv.Key].PropertyType, kv.Value) && !used.Contains(kv.Key))
                .Select(kv => kv.Key + "=" + Uri.EscapeDataString(ToQueryValue(kv.Value))));
        }
        if (queryArgs != null)
        {
            query.AddRange(queryArgs.AllKeys.Where(k => k != null)
                .Select(k => k + "=" + Uri.EscapeDataString(queryArgs[k] ?? "")));
        }
        return query.Count == 0 ? path : path + "?" + string.Join("&", query);
    }

    /// <summary>
    /// Null, the default of a non-nullable value type or an empty list: the server's DTO has it
    /// already. A nullable value that is set is sent, even when it is false or 0.
    /// </summary>
    private static bool IsEmpty(Type propertyType, object value) => value switch
    {
        null => true,
        string => false,
        IEnumerable e => !e.GetEnumerator().MoveNext(),
        _ => propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null
            && value.Equals(Activator.CreateInstance(propertyType)),
    };

    /// <summary>A value as the query string carries it (JSV, as ServiceStack.Text writes it).</summary>
    private static string ToQueryValue(object value) => value switch
    {
        string s => s,
        IFormattable f when value is not IEnumerable && !value.GetType().IsEnum && value is not DateTime && value is not DateTimeOffset
            => f.ToString(null, CultureInfo.InvariantCulture),
        _ => TypeSerializer.SerializeToString(value, value.GetType()),
    };

    private async Task<TResponse> ReadAsync<TResponse>(HttpRequestMessage message)
    {
        using var response = await _http.SendAsync(message);
        if (!response.IsSuccessStatusCode)
            throw await ToException(response);

        if (typeof(TResponse) == typeof(byte[]))
            return (TResponse)(object)await response.Content.ReadAsByteArrayAsync();

        var body = await response.Content.ReadAsStringAsync();
        if (typeof(TResponse) == typeof(string))
            return (TResponse)(object)body;
        if (string.IsNullOrWhiteSpace(body))
            return default;
        return typeof(TResponse) == typeof(object)
            ? (TResponse)(object)body
            : JsonSerializer.DeserializeFromString<TResponse>(body);
    }

    private static async Task<WebServiceException> ToException(HttpResponseMessage response)
    {
        var body = await response.Content.ReadAsStringAsync();
        ResponseStatus status = null;
        try
        {
            status = JsonSerializer.DeserializeFromString<ErrorResponse>(body)?.ResponseStatus;
        }
        catch (Exception)
        {
            // Not a JSON error body: the status line says what went wrong.
        }

        status ??= new ResponseStatus(response.StatusCode.ToString(), string.IsNullOrWhiteSpace(body) ? response.ReasonPhrase : body);
        return new WebServiceException(status.Message)
        {
            StatusCode = (int)response.StatusCode,
            StatusDescription = response.ReasonPhrase,
            ResponseBody = body,
            ResponseStatus = status,
        };
    }
}
