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

    /// <summary>The server's handlers (every IHandler or IRows class, made with the store): asked before the conventions, and for the rows of a list.</summary>
    private readonly List<object> _handlers = typeof(Conventions).Assembly.GetTypes()
        .Where(t => (typeof(IHandler).IsAssignableFrom(t) || typeof(IRows).IsAssignableFrom(t)) && t.IsClass && !t.IsAbstract)
        .Select(t => Activator.CreateInstance(t, store)).ToList();

    /// <summary>The answer to the request, or null for an empty 204; throws ApiError where there is none.</summary>
    public object Answer(object request, SeedUser user, IQueryCollection query)
    {
        foreach (var handler in _handlers.OfType<IHandler>())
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
                // Sign-in reads the credentials: they are disabled with the record.
                foreach (var credentials in store.Users.Where(u => u.UserId == account.SelectedUserId))
                    credentials.Disabled = disabled.Disabled?.UtcDateTime;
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
            // Where no model is named after X (UpdateScheduleStatus), the command rule answers.
            if (name.Length > prefix.Length && name.StartsWith(prefix) && ModelFor(name[prefix.Length..], type) is { } model)
                return Upsert(request, model, name[prefix.Length..], response, user);
        }
        if (name.Length > 6 && name.StartsWith("Delete"))
            return Delete(request, name[6..]);
        if (request is ICommand || type.Namespace?.EndsWith(".Commands") == true)
            return Command(request, response);
        if (response != null)
            return Query(request, response, query, user);
        throw ApiError.NotImplemented(type, "it declares no answer and is no command");
    }

    /// <summary>
    /// CreateUpdateX, CreateX, UpdateX: the model m named after X, found by its key or added. A record
    /// the request wraps (UpdateBillingConfiguration.model) is stored as it is. Otherwise a new one
    /// gets all the request's values; a stored one all of them where the request has the record's
    /// own shape, else only those it sets (no nulls and defaults over the stored values). An upload
    /// is kept with it. A model without a key is the customer's one record.
    /// </summary>
    private object Upsert(object request, Type m, string x, Type response, SeedUser user)
    {
        var shape = Shape(request.GetType(), response, m);
        var key = Store.KeyProperty(m);
        var carried = Values.Carried(request.GetType()).ToList();
        var record = carried.Where(p => IsModel(p.PropertyType) && m.IsAssignableFrom(p.PropertyType))
            .Select(p => p.GetValue(request)).FirstOrDefault(v => v != null);
        Predicate<object> unset = carried.Where(p => p.Name != "Id" && p.Name != x + "Id" && p.Name != key?.Name)
            .All(p => m.GetProperty(p.Name)?.PropertyType == p.PropertyType) ? null : Values.IsDefault;
        if (key == null)
        {
            var single = store.Single(m, Auth.CustomerOf(user), own: true);
            Values.Copy(record ?? request, single, record == null ? unset : null);
            return shape(single);
        }

        var id = record != null ? Values.Text(key.GetValue(record)) : IdOf(request, "Id", x + "Id");
        var entity = store.Find(m, id);
        if (record != null)
        {
            if (entity != null)
                store.Remove(entity);
            if (Values.IsEmpty(key.GetValue(record)))
                key.SetValue(record, store.NewKey(m));
            store.Add(entity = record);
        }
        else if (entity == null)
        {
            entity = Activator.CreateInstance(m);
            Values.Copy(request, entity, null, "Id", x + "Id", key.Name);
            key.SetValue(entity, id != null && Values.TryCoerce(id, key.PropertyType, out var given) ? given : store.NewKey(m));
            store.Add(entity);
        }
        else
        {
            Values.Copy(request, entity, unset, "Id", x + "Id", key.Name);
        }
        KeepUpload(request, entity);
        return shape(entity);
    }

    /// <summary>Bytes the request uploads that no bytes property of the entity holds are kept as its file.</summary>
    private void KeepUpload(object request, object entity)
    {
        foreach (var p in Values.Carried(request.GetType()).Where(p => p.PropertyType == typeof(byte[])))
            if (p.GetValue(request) is byte[] { Length: > 0 } bytes && entity.GetType().GetProperty(p.Name)?.PropertyType != typeof(byte[]))
                store.KeepFile(entity, bytes);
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
        if (Values.Copy(request, entity, v => v == null, "Id", idProperty.Name, key) == 0)
            throw ApiError.NotImplemented(type, $"none of its values is a property of {entity.GetType().Name}");
        KeepUpload(request, entity);
        return shape(entity);
    }

    /// <summary>A query: from the store of its answer's model type, filtered, sorted and paged.</summary>
    private object Query(object request, Type response, IQueryCollection query, SeedUser user)
    {
        var generic = response.IsGenericType ? response.GetGenericTypeDefinition() : null;
        var m = generic != null ? response.GetGenericArguments()[0] : response;

        // Bytes (a document, a photo): the file of the entity the request's id names.
        if (m == typeof(byte[]) && (generic == null || generic == typeof(ScalarResponse<>)))
        {
            var id = IdOf(request, "Id");
            var owner = id == null ? null : store.FindAny(id, request.GetType().Name);
            var bytes = owner == null ? null : store.FileOf(owner)
                ?? owner.GetType().GetProperties().FirstOrDefault(p => p.PropertyType == typeof(byte[]))?.GetValue(owner) as byte[];
            if (bytes == null)
                throw new ApiError(404, "NotFound", $"No file is kept for {id}.");
            return generic == null ? bytes : Wrap(response, "Value", bytes);
        }

        // A collection class of a model (e.g. SurveyQuestionModelCollection): all that match.
        var element = generic == null ? response.GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))?.GetGenericArguments()[0] : null;
        if (element != null && element.IsClass && element.Assembly == Store.Model && typeof(IList).IsAssignableFrom(response))
        {
            var collection = (IList)Activator.CreateInstance(response);
            foreach (var row in Select(element, request, query, user, true))
                collection.Add(row);
            return collection;
        }
        if (IsBuilt(m))
        {
            // A model with no parameterless constructor (SurveyModel): built by its constructor from
            // the stored models its parameters name, and the request's values.
            var ctor = m.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var item = ctor.Invoke(ctor.GetParameters().Select(a => Argument(a, request, query, user)).ToArray());
            return generic == typeof(QuerySingleton<>) ? Wrap(response, "Item", item) : item;
        }
        if (!IsModel(m) && !(m.IsAbstract && m.IsClass && m.Assembly == Store.Model))
            throw ApiError.NotImplemented(request.GetType(), $"its answer {Name(response)} holds no model");

        var listed = generic == typeof(QueryList<>) || generic == typeof(List<>) || generic == typeof(IList<>) || generic == typeof(IEnumerable<>);
        var rows = Select(m, request, query, user, listed);
        if (listed)
        {
            var skip = Arg(request, query, "skip") is { } s ? int.Parse(s) : 0;
            var take = Arg(request, query, "take") is { } t ? int.Parse(t) : int.MaxValue;
            var page = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(m));
            foreach (var row in rows.Skip(skip).Take(take))
                page.Add(row);
            if (generic != typeof(QueryList<>))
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
    /// X equal, XContains, XIn (a list or comma-joined), XBetween, {Model}Id as the model's key, and the
    /// request's own filters that name a property in another spelling. Under [QueryData] with the
    /// Or term the plain terms are ORed; the model's Ensure/And fields and the own filters stay ANDed.
    /// The rows are the store's (for a single answer of a model without a key the customer's one
    /// record), as the IRows classes narrow or replace them.
    /// </summary>
    private List<object> Select(Type m, object request, IQueryCollection query, SeedUser user, bool list = false)
    {
        // A nullable value the request sets is a term even where it is its type's default (WorkOrderType=PM, ScopedFilter=false).
        var carried = Values.Carried(request.GetType()).ToList();
        var terms = carried.Select(p => (p.Name, Value: p.GetValue(request), Set: Nullable.GetUnderlyingType(p.PropertyType) != null && p.GetValue(request) != null))
            .Concat(query.Where(q => !carried.Any(p => p.Name.Equals(q.Key, StringComparison.OrdinalIgnoreCase)))
                .Select(q => (Name: q.Key, Value: (object)string.Join(",", q.Value.ToArray()), Set: false)))
            .Where(t => !Paging.Contains(t.Name) && (t.Set || !Values.IsEmpty(t.Value)));

        IEnumerable<object> rows = Store.KeyProperty(m) != null || list ? store.All(m)
            : new[] { store.Single(m, Auth.CustomerOf(user)) }.Where(e => e != null);
        foreach (var source in _handlers.OfType<IRows>())
            rows = source.Rows(request, user, m, rows);
        var or = request.GetType().GetCustomAttribute<QueryDataAttribute>(true)?.DefaultTerm == QueryTerm.Or;
        var tests = terms.Select(t => Matcher(m, t.Name, t.Value)).Where(t => t.Test != null).ToList();
        var all = tests.Where(t => !or || t.Always).Select(t => t.Test).ToList();
        var any = tests.Where(t => or && !t.Always).Select(t => t.Test).ToList();
        rows = rows.Where(e => all.All(f => f(e)) && (any.Count == 0 || any.Any(f => f(e)))).ToList();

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

    /// <summary>A word's truth for a flag named stem: the stem itself, or a yes or no word ("Enabled" is no for "Disabled").</summary>
    private static readonly (string Yes, string No)[] Opposites = { ("True", "False"), ("Yes", "No"), ("Enabled", "Disabled") };

    /// <summary>
    /// The test of one term, and whether it always applies (ANDed under the Or term): the model's
    /// Ensure and And fields, and the request's own filters (PinningFilter, DisabledFilter,
    /// WorkOrderType, ItemId) that name a property in another spelling.
    /// </summary>
    private static (Func<object, bool> Test, bool Always) Matcher(Type m, string name, object value)
    {
        PropertyInfo Property(string n) => m.GetProperty(n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        string As(PropertyInfo p, object v) => Values.TryCoerce(v, p.PropertyType, out var c) ? Values.Text(c) : null;
        bool Ensured(PropertyInfo p) => p.GetCustomAttribute<QueryDataFieldAttribute>()?.Term is QueryTerm.Ensure or QueryTerm.And;
        HashSet<string> Options(PropertyInfo p) => (value is IEnumerable list and not string ? list.Cast<object>() : Values.Text(value).Split(','))
            .Select(v => As(p, v)).ToHashSet(StringComparer.OrdinalIgnoreCase);

        if (Property(name) is { } equal)
        {
            var expected = As(equal, value);
            return (e => string.Equals(Values.Text(equal.GetValue(e)), expected, StringComparison.OrdinalIgnoreCase), Ensured(equal));
        }
        if (name.EndsWith("Contains", StringComparison.OrdinalIgnoreCase) && Property(name[..^8]) is { } contains)
        {
            var part = Values.Text(value);
            return (e => Values.Text(contains.GetValue(e))?.Contains(part, StringComparison.OrdinalIgnoreCase) == true, Ensured(contains));
        }
        if (name.EndsWith("In", StringComparison.OrdinalIgnoreCase) && Property(name[..^2]) is { } within)
        {
            var options = Options(within);
            return (e => options.Contains(Values.Text(within.GetValue(e)) ?? ""), Ensured(within));
        }
        if (name.EndsWith("Between", StringComparison.OrdinalIgnoreCase) && Property(name[..^7]) is { } between
            && (value is IEnumerable pair and not string ? pair.Cast<object>() : Values.Text(value).Split(',')).ToList() is [var low, var high]
            && Values.TryCoerce(low, between.PropertyType, out var from) && Values.TryCoerce(high, between.PropertyType, out var to))
        {
            return (e => between.GetValue(e) is { } v && Comparer.Default.Compare(v, from) >= 0 && Comparer.Default.Compare(v, to) <= 0, Ensured(between));
        }
        var stem = Store.Stem(m);
        if (name.Length > 2 && name.EndsWith("Id") && (stem.StartsWith(name[..^2], StringComparison.OrdinalIgnoreCase) || stem.EndsWith(name[..^2], StringComparison.OrdinalIgnoreCase))
            && Store.KeyProperty(m) is { } key)
        {
            var expected = As(key, value);
            return (e => string.Equals(Values.Text(key.GetValue(e)), expected, StringComparison.OrdinalIgnoreCase), false);
        }

        // The request's own filters: ItemId is the model's one other id; {X}Filter is X, Is{X} or
        // X's plural, and a name that starts or ends with the model's name (or its singular) is the rest of it.
        if (string.IsNullOrWhiteSpace(Values.Text(value)))
            return (null, false);
        var words = new List<string> { name };
        if (name.EndsWith("Filter") && name.Length > 6)
            words[0] = name[..^6];
        foreach (var part in new[] { stem, stem.TrimEnd('s') })
        {
            if (words[0].Length > part.Length && words[0].StartsWith(part))
                words.Add(words[0][part.Length..]);
            if (words[0].Length > part.Length && words[0].EndsWith(part))
                words.Add(words[0][..^part.Length]);
        }
        var (own, word) = name == "ItemId"
            ? (Store.SingleId(m.GetProperties().Where(p => p != Store.KeyProperty(m))), name)
            : words.SelectMany(w => new[] { w, "Is" + w, w + "s" }.Select(n => (Property(n), w))).FirstOrDefault(c => c.Item1 != null);
        if (own == null)
            return (null, false);
        var texts = Values.Text(value).Split(',', StringSplitOptions.TrimEntries);
        var truths = texts.Select(t => t.Equals(word, StringComparison.OrdinalIgnoreCase) ? true
            : Opposites.Where(o => t.Equals(o.Yes, StringComparison.OrdinalIgnoreCase) || t.Equals(o.No, StringComparison.OrdinalIgnoreCase))
                .Select(o => (bool?)(t.Equals(o.Yes, StringComparison.OrdinalIgnoreCase) && !word.Equals(o.No, StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault()).ToList();
        if (truths.All(t => t != null) && own.PropertyType != typeof(string))
        {
            // A flag: a bool is that truth, another value is there (DisabledFilter=Disabled) or not.
            return (e => own.GetValue(e) is var v && truths.Contains(v is bool b ? b : v != null), true);
        }
        if (own.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(own.PropertyType))
            return (e => own.GetValue(e) is IEnumerable items && items.Cast<object>().Any(i => texts.Contains(Values.Text(i), StringComparer.OrdinalIgnoreCase)), true);
        var expectedIn = Options(own);
        return (e => expectedIn.Contains(Values.Text(own.GetValue(e)) ?? ""), true);
    }

    /// <summary>A constructor argument: the stored models its type names (filtered by the request), else the request's value of its name.</summary>
    private object Argument(ParameterInfo parameter, object request, IQueryCollection query, SeedUser user)
    {
        var type = parameter.ParameterType;
        var element = type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
        if (element != null && element.IsClass && element.Assembly == Store.Model)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var row in Select(element, request, query, user, true))
                list.Add(row);
            return list;
        }
        if (type.IsClass && type.Assembly == Store.Model)
            return Select(type, request, query, user).FirstOrDefault();
        var given = request.GetType().GetProperty(parameter.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(request);
        return Values.TryCoerce(given, type, out var value) ? value : type.IsValueType ? Activator.CreateInstance(type) : null;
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

    /// <summary>A model made only by a constructor with parameters (SurveyModel).</summary>
    private static bool IsBuilt(Type t) =>
        t.IsClass && !t.IsAbstract && !t.IsGenericType && t.Assembly == Store.Model && t.GetConstructor(Type.EmptyTypes) == null && t.GetConstructors().Length > 0;

    /// <summary>The model named after X: XModel, X's singular or plural with Model, or X itself; nearest the request's namespace.</summary>
    private static Type ModelFor(string x, Type request)
    {
        var names = new[] { x + "Model", x + "sModel", x.EndsWith('s') ? x[..^1] + "Model" : null, x.EndsWith("ies") ? x[..^3] + "yModel" : null, x };
        return Store.Model.GetTypes()
            .Where(t => names.Contains(t.Name) && IsModel(t))
            .OrderBy(t => Array.IndexOf(names, t.Name))
            .ThenByDescending(t => Shared(t.Namespace, request.Namespace))
            .ThenBy(t => t.FullName, StringComparer.Ordinal)
            .FirstOrDefault();
    }

    private static int Shared(string a, string b) =>
        (a ?? "").Split('.').Zip((b ?? "").Split('.')).TakeWhile(p => p.First == p.Second).Count();

    /// <summary>The first of the named ids the request sets, else its one other *Id (IconId, SelectedUserId) but the customer's.</summary>
    private static string IdOf(object request, params string[] names) => names
        .Select(n => request.GetType().GetProperty(n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
        .Append(Store.SingleId(Values.Carried(request.GetType()).Where(p => p.Name != "CustomerId" && !Values.IsEmpty(p.GetValue(request)))))
        .Select(p => Values.Text(p?.GetValue(request))).FirstOrDefault(v => !string.IsNullOrEmpty(v) && v != Guid.Empty.ToString());

    /// <summary>A paging argument from the query string, else from the request's property of that name.</summary>
    private static string Arg(object request, IQueryCollection query, string name) =>
        query.FirstOrDefault(q => q.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value.FirstOrDefault()
        ?? Values.Text(request.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.GetValue(request));

    private static string Name(Type t) => t.IsGenericType ? t.Name[..t.Name.IndexOf('`')] + "<" + string.Join(",", t.GetGenericArguments().Select(Name)) + ">" : t.Name;
}
