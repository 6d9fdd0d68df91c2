// Part of the stand-in for the portal's API server: answers requests by convention from the store,
// with own handlers only where a job needs more (current user, customer, translations, menu).
using System.Collections;
using System.Reflection;
using ServiceStack;
using ServiceStack.Text;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Portal.Models;
using Velvobex.Portal.ServiceModel.Domain.Portal.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

public class Conventions(Store store)
{
    /// <summary>Query arguments that page and sort rather than filter.</summary>
    private static readonly HashSet<string> Paging = new(StringComparer.OrdinalIgnoreCase)
        { "skip", "take", "orderBy", "orderByDesc", "include", "fields", "format", "jsconfig" };

    /// <summary>The server's handlers (every IHandler class, made with the store), asked before the conventions.</summary>
    private readonly List<IHandler> _handlers = typeof(Conventions).Assembly.GetTypes()
        .Where(t => typeof(IHandler).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract)
        .Select(t => (IHandler)Activator.CreateInstance(t, store)).ToList();

    /// <summary>The answer to the request, or null for an empty 204; throws ApiError where there is none.</summary>
    public object Answer(object request, SeedUser user, IQueryCollection query)
    {
        foreach (var handler in _handlers)
            if (handler.TryAnswer(request, user, out var handled))
                return handled;
        var type = request.GetType();
        var response = type.GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IQuery<>) || i.GetGenericTypeDefinition() == typeof(IReturn<>)))
            ?.GetGenericArguments()[0];

        switch (request)
        {
            case CreateTranslationCommand add:
                if (!store.All(typeof(TranslationModel)).Cast<TranslationModel>().Any(t => t.Key == add.Key))
                    store.Add(new TranslationModel { Id = Guid.NewGuid(), Key = add.Key, Value = add.Value });
                return null;
            case GetActivationLink link:
                // An unknown or used link answers nothing (204).
                return store.Find(typeof(ActivationLinkModel), link.ActivationId);
            case ActivateUser activate:
                // A link activates once: it is used up.
                store.Remove(store.Find(typeof(ActivationLinkModel), activate.Id)
                    ?? throw new ApiError(404, "NotFound", "The activation link is not valid."));
                return null;
            case Velvobex.Portal.ServiceModel.Domain.Authentication.Commands.DisableEnableUser account:
                // A user's Disabled holds when the account was disabled; null means enabled.
                var disabled = (Velvobex.Portal.ServiceModel.Domain.Authentication.Models.UserModel)store.Find(typeof(Velvobex.Portal.ServiceModel.Domain.Authentication.Models.UserModel), account.SelectedUserId)
                    ?? throw new ApiError(404, "NotFound", $"No user has the id {account.SelectedUserId}.");
                disabled.Disabled = account.Disable ? DateTimeOffset.UtcNow : null;
                return null;
            case GetTranslationPages:
                // A translation key is "{page}_{name}": the pages are the keys' first parts.
                return store.All(typeof(TranslationModel)).Cast<TranslationModel>()
                    .Select(t => t.Key.Split('_')[0]).Distinct().OrderBy(p => p).ToList();
        }

        // GetXCount answering a number: how many X the store holds.
        var counted = System.Text.RegularExpressions.Regex.Match(type.Name, "^Get(.+)Count$");
        if (counted.Success && response == typeof(ScalarResponse<int>) && ModelFor(counted.Groups[1].Value, type) is { } countedModel)
            return new ScalarResponse<int> { Value = store.All(countedModel).Count() };

        var name = System.Text.RegularExpressions.Regex.Replace(type.Name, "(Command|Request)$", "");
        foreach (var prefix in new[] { "CreateUpdate", "Create", "Update" })
        {
            if (name.Length > prefix.Length && name.StartsWith(prefix))
                return Upsert(request, name[prefix.Length..], response);
        }
        if (name.Length > 6 && name.StartsWith("Delete"))
            return Delete(request, name[6..]);
        if (request is ICommand || type.Namespace?.EndsWith(".Commands") == true)
            return Command(request, response);
        if (response != null)
            return Query(request, response, query);
        throw ApiError.NotImplemented(type, "it declares no answer and is no command");
    }

    /// <summary>CreateUpdateX, CreateX, UpdateX: the model named after X, found by its key or added.</summary>
    private object Upsert(object request, string x, Type response)
    {
        var m = ModelFor(x, request.GetType()) ?? throw ApiError.NotImplemented(request.GetType(), $"no model is named {x}Model");
        var shape = Shape(request.GetType(), response, m);
        var key = Store.KeyProperty(m);
        var id = IdOf(request, "Id", x + "Id");
        var entity = store.Find(m, id);
        if (entity == null)
        {
            entity = Activator.CreateInstance(m);
            Values.Copy(request, entity, false, "Id", x + "Id", key?.Name);
            key?.SetValue(entity, id != null && Values.TryCoerce(id, key.PropertyType, out var given) ? given : store.NewKey(m));
            store.Add(entity);
        }
        else
        {
            Values.Copy(request, entity, false, "Id", x + "Id", key?.Name);
        }
        return shape(entity);
    }

    /// <summary>DeleteX: removes the model named after X whose key the request names.</summary>
    private object Delete(object request, string x)
    {
        var m = ModelFor(x, request.GetType()) ?? throw ApiError.NotImplemented(request.GetType(), $"no model is named {x}Model");
        var id = IdOf(request, "Id", x + "Id")
            ?? throw new ApiError(400, "NotEmpty", $"{request.GetType().Name} names no {x} id.");
        var entity = store.Find(m, id) ?? throw new ApiError(404, "NotFound", $"No {m.Name} has the id {id}.");
        store.Remove(entity);
        return null;
    }

    /// <summary>Another command with an id: sets the properties of that entity that the command also has.</summary>
    private object Command(object request, Type response)
    {
        var type = request.GetType();
        var ids = Values.Carried(type).Where(p => p.Name.EndsWith("Id") && Values.Text(p.GetValue(request)) is { Length: > 0 })
            .OrderByDescending(p => p.Name.Length > 2 && type.Name.Contains(p.Name[..^2]))
            .ThenByDescending(p => p.Name == "Id").ToList();
        if (ids.Count == 0)
            throw ApiError.NotImplemented(type, "it names no id of something to change");
        var (idProperty, entity) = ids.Select(p => (p, store.FindAny(Values.Text(p.GetValue(request)), type.Name)))
            .FirstOrDefault(f => f.Item2 != null);
        if (entity == null)
            throw new ApiError(404, "NotFound", $"Nothing has the id {Values.Text(ids[0].GetValue(request))}.");
        var shape = response == null ? _ => null : Shape(type, response, entity.GetType());
        var key = Store.KeyProperty(entity.GetType()).Name;
        if (Values.Copy(request, entity, true, "Id", idProperty.Name, key) == 0)
            throw ApiError.NotImplemented(type, $"none of its values is a property of {entity.GetType().Name}");
        return shape(entity);
    }

    /// <summary>A query: from the store of its answer's model type, filtered, sorted and paged.</summary>
    private object Query(object request, Type response, IQueryCollection query)
    {
        var generic = response.IsGenericType ? response.GetGenericTypeDefinition() : null;
        var m = generic != null ? response.GetGenericArguments()[0] : response;

        // A collection class of a model (e.g. SurveyQuestionModelCollection): all that match.
        var element = generic == null ? response.GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))?.GetGenericArguments()[0] : null;
        if (element != null && element.IsClass && element.Assembly == Store.Model && typeof(IList).IsAssignableFrom(response))
        {
            var collection = (IList)Activator.CreateInstance(response);
            foreach (var row in Select(element, request, query))
                collection.Add(row);
            return collection;
        }
        if (!IsModel(m))
            throw ApiError.NotImplemented(request.GetType(), $"its answer {Name(response)} holds no model");

        var rows = Select(m, request, query);
        if (generic == typeof(QueryList<>) || generic == typeof(List<>))
        {
            var skip = Arg(request, query, "skip") is { } s ? int.Parse(s) : 0;
            var take = Arg(request, query, "take") is { } t ? int.Parse(t) : int.MaxValue;
            var page = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(m));
            foreach (var row in rows.Skip(skip).Take(take))
                page.Add(row);
            if (generic == typeof(List<>))
                return page;
            var list = Activator.CreateInstance(response);
            response.GetProperty(nameof(QueryList<object>.Results)).SetValue(list, page);
            response.GetProperty(nameof(QueryList<object>.Total)).SetValue(list, (long)rows.Count);
            response.GetProperty(nameof(QueryList<object>.Offset)).SetValue(list, skip);
            return list;
        }
        if (generic == typeof(QuerySingleton<>) || generic == typeof(ScalarResponse<>))
        {
            var single = Activator.CreateInstance(response);
            response.GetProperty(generic == typeof(QuerySingleton<>) ? "Item" : "Value").SetValue(single, rows.FirstOrDefault());
            return single;
        }
        if (generic != null)
            throw ApiError.NotImplemented(request.GetType(), $"its answer {Name(response)} is no known shape");
        return rows.FirstOrDefault() ?? throw new ApiError(404, "NotFound", $"The store holds no {m.Name} for {request.GetType().Name}.");
    }

    /// <summary>
    /// The model's entities that match the request's set values and the query's other arguments:
    /// X equal, XContains, XIn (a list or comma-joined), and {Model}Id as the model's key.
    /// </summary>
    private List<object> Select(Type m, object request, IQueryCollection query)
    {
        var carried = Values.Carried(request.GetType()).ToList();
        var terms = carried.Select(p => (p.Name, Value: p.GetValue(request)))
            .Concat(query.Where(q => !carried.Any(p => p.Name.Equals(q.Key, StringComparison.OrdinalIgnoreCase)))
                .Select(q => (Name: q.Key, Value: (object)string.Join(",", q.Value.ToArray()))))
            .Where(t => !Paging.Contains(t.Name) && !Values.IsEmpty(t.Value));

        IEnumerable<object> rows = store.All(m);
        foreach (var (name, value) in terms)
        {
            var test = Matcher(m, name, value);
            if (test != null)
                rows = rows.Where(test).ToList();
        }

        var order = new[] { (Arg(request, query, "orderBy"), false), (Arg(request, query, "orderByDesc"), true) }
            .Where(o => o.Item1 != null)
            .SelectMany(o => o.Item1.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(f => (Field: f.TrimStart('-'), Desc: o.Item2 ^ f.StartsWith('-'))));
        IOrderedEnumerable<object> sorted = null;
        foreach (var (field, desc) in order)
        {
            var property = m.GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
                continue;
            Func<object, object> by = property.GetValue;
            var comparer = Comparer<object>.Create((a, b) => Comparer.Default.Compare(a, b));
            sorted = sorted == null
                ? desc ? rows.OrderByDescending(by, comparer) : rows.OrderBy(by, comparer)
                : desc ? sorted.ThenByDescending(by, comparer) : sorted.ThenBy(by, comparer);
        }
        return (sorted ?? rows).ToList();
    }

    private static Func<object, bool> Matcher(Type m, string name, object value)
    {
        PropertyInfo Property(string n) => m.GetProperty(n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        string As(PropertyInfo p, object v) => Values.TryCoerce(v, p.PropertyType, out var c) ? Values.Text(c) : null;

        if (Property(name) is { } equal)
        {
            var expected = As(equal, value);
            return e => string.Equals(Values.Text(equal.GetValue(e)), expected, StringComparison.OrdinalIgnoreCase);
        }
        if (name.EndsWith("Contains", StringComparison.OrdinalIgnoreCase) && Property(name[..^8]) is { } contains)
        {
            var part = Values.Text(value);
            return e => Values.Text(contains.GetValue(e))?.Contains(part, StringComparison.OrdinalIgnoreCase) == true;
        }
        if (name.EndsWith("In", StringComparison.OrdinalIgnoreCase) && Property(name[..^2]) is { } within)
        {
            var options = (value is IEnumerable list and not string ? list.Cast<object>() : Values.Text(value).Split(','))
                .Select(v => As(within, v)).ToHashSet(StringComparer.OrdinalIgnoreCase);
            return e => options.Contains(Values.Text(within.GetValue(e)) ?? "");
        }
        if (name.Length > 2 && name.EndsWith("Id") && m.Name.StartsWith(name[..^2], StringComparison.OrdinalIgnoreCase)
            && Store.KeyProperty(m) is { } key)
        {
            var expected = As(key, value);
            return e => string.Equals(Values.Text(key.GetValue(e)), expected, StringComparison.OrdinalIgnoreCase);
        }
        return null;
    }

    /// <summary>How a command's answer is made from the entity it changed; 501 before any change where it cannot be.</summary>
    private static Func<object, object> Shape(Type request, Type response, Type m)
    {
        if (response == null || (IsModel(response) && Related(response, m)))
            return e => Store.As(e, response ?? m);
        var generic = response.IsGenericType ? response.GetGenericTypeDefinition() : null;
        var inner = generic != null ? response.GetGenericArguments()[0] : null;
        if (generic == typeof(QuerySingleton<>) && Related(inner, m))
            return e => Wrap(response, "Item", Store.As(e, inner));
        if (generic == typeof(ScalarResponse<>) && Store.KeyProperty(m) is { } key && Values.TryCoerce(Guid.Empty.ToString(), inner, out _))
            return e => Wrap(response, "Value", Values.TryCoerce(key.GetValue(e), inner, out var v) ? v : null);
        throw ApiError.NotImplemented(request, $"its answer {Name(response)} cannot be made from a {m.Name}");
    }

    private static object Wrap(Type type, string property, object value)
    {
        var wrapper = Activator.CreateInstance(type);
        type.GetProperty(property).SetValue(wrapper, value);
        return wrapper;
    }

    private static bool Related(Type a, Type b) => a.IsAssignableFrom(b) || b.IsAssignableFrom(a);

    private static bool IsModel(Type t) =>
        t.IsClass && !t.IsAbstract && !t.IsGenericType && t.Assembly == Store.Model && t.GetConstructor(Type.EmptyTypes) != null;

    /// <summary>The model named after X: XModel, or X's singular or plural with Model; nearest the request's namespace.</summary>
    private static Type ModelFor(string x, Type request)
    {
        var names = new[] { x + "Model", x + "sModel", x.EndsWith('s') ? x[..^1] + "Model" : null, x.EndsWith("ies") ? x[..^3] + "yModel" : null };
        return Store.Model.GetTypes()
            .Where(t => names.Contains(t.Name) && IsModel(t) && Store.KeyProperty(t) != null)
            .OrderBy(t => Array.IndexOf(names, t.Name))
            .ThenByDescending(t => Shared(t.Namespace, request.Namespace))
            .ThenBy(t => t.FullName, StringComparer.Ordinal)
            .FirstOrDefault();
    }

    private static int Shared(string a, string b) =>
        (a ?? "").Split('.').Zip((b ?? "").Split('.')).TakeWhile(p => p.First == p.Second).Count();

    private static string IdOf(object request, params string[] names) => names
        .Select(n => request.GetType().GetProperty(n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(request))
        .Select(Values.Text).FirstOrDefault(v => !string.IsNullOrEmpty(v) && v != Guid.Empty.ToString());

    /// <summary>A paging argument from the query string, else from the request's property of that name.</summary>
    private static string Arg(object request, IQueryCollection query, string name) =>
        query.FirstOrDefault(q => q.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value.FirstOrDefault()
        ?? Values.Text(request.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(request));

    private static string Name(Type t) => t.IsGenericType ? t.Name[..t.Name.IndexOf('`')] + "<" + string.Join(",", t.GetGenericArguments().Select(Name)) + ">" : t.Name;
}
