// Part of the stand-in for the portal's API server: maps every request DTO's [Route] under /api,
// binds the DTO, checks the signed-in user and the DTO's validator, and answers or reports the error.
using System.Reflection;
using FluentValidation;
using Microsoft.AspNetCore.Routing.Patterns;
using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.PortalServer;

/// <summary>An answer other than 200: its status and the ResponseStatus the client reads.</summary>
public class ApiError(int status, string code, string message, List<ResponseError> errors = null) : Exception(message)
{
    public int Status { get; } = status;
    public ResponseStatus ResponseStatus { get; } = new(code, message) { Errors = errors ?? new() };

    public static ApiError NotImplemented(Type request, string why) =>
        new(501, "NotImplemented", $"The stand-in server cannot answer {request.Name}: {why}.");

    public static Task Write(HttpContext ctx, int status, ResponseStatus responseStatus)
    {
        ctx.Response.StatusCode = status;
        return WriteJson(ctx, new ErrorResponse { ResponseStatus = responseStatus });
    }

    public static Task WriteJson(HttpContext ctx, object value)
    {
        ctx.Response.ContentType = "application/json; charset=utf-8";
        return ctx.Response.WriteAsync(JsonSerializer.SerializeToString(value, value.GetType()));
    }
}

public class Api(Store store, ILogger<Api> log)
{
    private static readonly string[] AllVerbs = { "GET", "POST", "PUT", "DELETE", "PATCH" };

    private readonly Conventions _conventions = new(store);
    private readonly Dictionary<Type, List<IValidator>> _validators = new();

    /// <summary>The request DTOs: classes with a [Route], or that are queries, commands or IReturn.</summary>
    public static readonly Type[] Requests = Store.Model.GetTypes()
        .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && (t.GetCustomAttributes<RouteAttribute>(true).Any()
            || typeof(ICommand).IsAssignableFrom(t) || typeof(IReturn).IsAssignableFrom(t)
            || t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQuery<>))))
        .OrderBy(t => t.FullName, StringComparer.Ordinal).ToArray();

    public void Map(WebApplication app)
    {
        // One DTO per path and verb: where two share one (the same DTO in two namespaces), a
        // route naming the verb wins over one for all verbs, then the first by full name.
        var chosen = Requests
            .SelectMany(t => t.GetCustomAttributes<RouteAttribute>(true).SelectMany(r =>
                (string.IsNullOrEmpty(r.Verbs) ? AllVerbs : r.Verbs.Split(',', ' ', StringSplitOptions.RemoveEmptyEntries))
                .Select(v => (Path: Template(r.Path), Verb: v.ToUpperInvariant(), Type: t, Named: !string.IsNullOrEmpty(r.Verbs)))))
            .GroupBy(x => (Key: System.Text.RegularExpressions.Regex.Replace(x.Path.ToLowerInvariant(), @"\{[^}]*\}", "{}"), x.Verb))
            .Select(g => g.OrderByDescending(x => x.Named).First());

        foreach (var route in chosen)
        {
            try
            {
                RoutePatternFactory.Parse(route.Path);
                app.MapMethods("/api" + route.Path, new[] { route.Verb }, ctx => Handle(ctx, route.Type));
            }
            catch (RoutePatternException e)
            {
                log.LogWarning("Route {Path} of {Type} is not mapped: {Error}", route.Path, route.Type.FullName, e.Message);
            }
        }

        app.MapGet("/api/event-stream", ctx => store.Events.Listen(ctx));

        var byName = Requests.GroupBy(t => t.Name, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
        app.Map("/api/json/reply/{typeName}", (HttpContext ctx, string typeName) => byName.TryGetValue(typeName, out var type)
            ? Handle(ctx, type)
            : ApiError.Write(ctx, 404, new ResponseStatus("NotFound", $"No request type is named {typeName}.")));
        app.Map("/api/{**rest}", (HttpContext ctx) =>
            ApiError.Write(ctx, 404, new ResponseStatus("NotFound", $"No request answers {ctx.Request.Method} {ctx.Request.Path}.")));
    }

    /// <summary>A ServiceStack path as an ASP.NET Core template: {Path*} becomes {**Path}.</summary>
    private static string Template(string path) =>
        "/" + System.Text.RegularExpressions.Regex.Replace(path.Trim('/'), @"\{(\w+)\*\}", "{**$1}");

    public async Task Handle(HttpContext ctx, Type type)
    {
        try
        {
            var user = store.FindUser(ctx.User.Identity?.IsAuthenticated == true ? ctx.User.Identity.Name : null);
            Authorise(type, user);
            var request = await Bind(ctx, type);
            if (request is IUserBoundMessage bound)
                bound.Context = user == null ? null : new UserContext { UserId = user.UserId, CustomerId = Auth.CustomerOf(user), Roles = user.Roles?.ToList() ?? new() };
            if (request is UserBoundPortalCommand command)
                command.CustomerId = Auth.CustomerOf(user);
            await Validate(request);

            var answer = _conventions.Answer(request, user, ctx.Request.Query);
            if (answer == null)
                ctx.Response.StatusCode = 204;
            else if (answer is FileAnswer file)
                await WriteFile(ctx, file);
            else if (answer is byte[] or string)
            {
                // Bytes and text are sent as they are, text as plain text unless the DTO declares another type.
                var bytes = answer as byte[] ?? System.Text.Encoding.UTF8.GetBytes((string)answer);
                await WriteFile(ctx, new FileAnswer(bytes, type.GetCustomAttribute<AddHeaderAttribute>()?.ContentType
                    ?? (answer is string ? "text/plain; charset=utf-8" : ContentType(bytes))));
            }
            else
                await ApiError.WriteJson(ctx, answer);
        }
        catch (ApiError e)
        {
            await ApiError.Write(ctx, e.Status, e.ResponseStatus);
        }
        catch (Exception e)
        {
            log.LogError(e, "{Type} failed", type.Name);
            await ApiError.Write(ctx, 500, new ResponseStatus(e.GetType().Name, e.Message));
        }
    }

    private static async Task WriteFile(HttpContext ctx, FileAnswer file)
    {
        if (file.FileName != null)
            ctx.Response.Headers.ContentDisposition = $"inline; filename=\"{file.FileName}\"";
        ctx.Response.ContentType = file.ContentType;
        await ctx.Response.Body.WriteAsync(file.Bytes);
    }

    /// <summary>The content type of a file from its first bytes: the picture formats, PDF, SVG, else plain bytes.</summary>
    public static string ContentType(byte[] bytes)
    {
        bool Starts(params byte[] head) => bytes.Length >= head.Length && bytes.AsSpan(0, head.Length).SequenceEqual(head);
        if (Starts(0x89, (byte)'P', (byte)'N', (byte)'G'))
            return "image/png";
        if (Starts(0xFF, 0xD8, 0xFF))
            return "image/jpeg";
        if (Starts((byte)'G', (byte)'I', (byte)'F'))
            return "image/gif";
        if (Starts((byte)'%', (byte)'P', (byte)'D', (byte)'F'))
            return "application/pdf";
        var text = System.Text.Encoding.UTF8.GetString(bytes, 0, Math.Min(bytes.Length, 512)).TrimStart();
        return text.StartsWith("<svg") || (text.StartsWith("<?xml") && text.Contains("<svg")) ? "image/svg+xml" : "application/octet-stream";
    }

    /// <summary>[NoAuthenticate] lets anyone in; [Authenticate] needs a user; [RequiresAnyRole] one of its roles.</summary>
    private static void Authorise(Type type, SeedUser user)
    {
        if (type.GetCustomAttribute<NoAuthenticateAttribute>(true) != null)
            return;
        var attributes = type.GetCustomAttributes<AuthenticateAttribute>(true).ToList();
        if (attributes.Count > 0 && user == null)
            throw new ApiError(401, "Unauthorized", "Not signed in.");
        foreach (var required in attributes.OfType<RequiresAnyRoleAttribute>())
        {
            if (!required.RequiredRoles.Any(r => user.Roles?.Contains(r) == true))
                throw new ApiError(403, "Forbidden", $"{type.Name} needs one of the roles {string.Join(", ", required.RequiredRoles)}.");
        }
    }

    /// <summary>The DTO from the JSON body, then the query string, then the route values.</summary>
    private static async Task<object> Bind(HttpContext ctx, Type type)
    {
        var body = ctx.Request.ContentLength != 0 && ctx.Request.HasJsonContentType()
            ? await new StreamReader(ctx.Request.Body).ReadToEndAsync()
            : null;
        var request = string.IsNullOrWhiteSpace(body) ? null : JsonSerializer.DeserializeFromString(body, type);
        request ??= type.GetConstructor(Type.EmptyTypes) != null
            ? Activator.CreateInstance(type)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        var properties = Values.Carried(type).Where(p => p.CanWrite).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
        var values = ctx.Request.Query.Select(q => (q.Key, Value: string.Join(",", q.Value.ToArray())))
            .Concat(ctx.Request.RouteValues.Select(r => (r.Key, Value: r.Value?.ToString())));
        var errors = new List<ResponseError>();
        foreach (var (key, value) in values)
        {
            if (value == null || !properties.TryGetValue(key, out var property))
                continue;
            try
            {
                property.SetValue(request, Values.Parse(value, property.PropertyType));
            }
            catch (Exception)
            {
                errors.Add(new ResponseError { FieldName = property.Name, ErrorCode = "InvalidValue", Message = $"'{value}' is not a valid {property.Name}." });
            }
        }
        if (errors.Count > 0)
            throw new ApiError(400, "InvalidValue", errors[0].Message, errors);
        return request;
    }

    /// <summary>The failures of the DTO's declarative checks ([ValidateNotEmpty], [ValidateMaximumLength] ...), worded as FluentValidation words them.</summary>
    private static List<FluentValidation.Results.ValidationFailure> Declared(object request)
    {
        var failures = new List<FluentValidation.Results.ValidationFailure>();
        foreach (var p in request.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var value = p.GetValue(request);
            var text = value as string;
            var label = $"'{System.Text.RegularExpressions.Regex.Replace(p.Name, "(?<=[a-z])(?=[A-Z])", " ")}'";
            string Fails(Attribute a) => a switch
            {
                ValidateNotEmptyAttribute when Values.IsDefault(value) || (text != null && string.IsNullOrWhiteSpace(text))
                    || (value is System.Collections.IEnumerable e and not string && !e.GetEnumerator().MoveNext()) => $"{label} must not be empty.",
                ValidateMaximumLengthAttribute max when text?.Length > max.Max =>
                    $"The length of {label} must be {max.Max} characters or fewer. You entered {text.Length} characters.",
                ValidateMinimumLengthAttribute min when text != null && text.Length < min.Min =>
                    $"The length of {label} must be at least {min.Min} characters. You entered {text.Length} characters.",
                ValidateGreaterThanAttribute more when value is IConvertible n && n.GetTypeCode() is >= TypeCode.SByte and <= TypeCode.Decimal && Convert.ToDecimal(n) <= more.Value =>
                    $"{label} must be greater than '{more.Value}'.",
                ValidateLessThanOrEqualAttribute most when value is IConvertible n && n.GetTypeCode() is >= TypeCode.SByte and <= TypeCode.Decimal && Convert.ToDecimal(n) > most.Value =>
                    $"{label} must be less than or equal to '{most.Value}'.",
                ValidateEmailAttribute when !string.IsNullOrEmpty(text) && !System.Text.RegularExpressions.Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+$") =>
                    $"{label} is not a valid email address.",
                ValidateRegularExpressionAttribute pattern when !string.IsNullOrEmpty(text) && !System.Text.RegularExpressions.Regex.IsMatch(text, pattern.Pattern) =>
                    pattern.Message ?? $"{label} is not in the correct format.",
                _ => null,
            };
            foreach (var attribute in p.GetCustomAttributes())
                if (Fails(attribute) is { } message)
                    failures.Add(new FluentValidation.Results.ValidationFailure(p.Name, message) { ErrorCode = attribute.GetType().Name[8..^9] });
        }
        return failures;
    }

    /// <summary>Runs every validator of the ServiceModel that takes this DTO; 400 with its field errors.</summary>
    private async Task Validate(object request)
    {
        var type = request.GetType();
        List<IValidator> validators;
        lock (_validators)
        {
            if (!_validators.TryGetValue(type, out validators))
            {
                validators = Store.Model.GetTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null
                        && t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IValidator<>)
                            && i.GetGenericArguments()[0].IsAssignableFrom(type)))
                    .Select(t => (IValidator)Activator.CreateInstance(t)).ToList();
                _validators[type] = validators;
            }
        }

        var failures = Declared(request);
        foreach (var validator in validators)
            failures.AddRange((await validator.ValidateAsync(new ValidationContext<object>(request))).Errors);
        if (failures.Count > 0)
        {
            throw new ApiError(400, failures[0].ErrorCode, failures[0].ErrorMessage,
                failures.Select(f => new ResponseError { FieldName = f.PropertyName, Message = f.ErrorMessage, ErrorCode = f.ErrorCode }).ToList());
        }
    }
}
