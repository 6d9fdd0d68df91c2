// Stand-in for the portal server's database: the users and the models, kept in memory and seeded
// from seed.json.
using ServiceStack;
using ServiceStack.Text;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

/// <summary>A seeded user: the current-user model plus the password that signs it in.</summary>
public partial class SeedUser : AuthenticatedUserModel
{
    public string Password { get; set; }
}

public class Store
{
    public static readonly System.Reflection.Assembly Model = typeof(JsonHttpClient).Assembly;

    private readonly object _lock = new();
    private readonly List<object> _entities = new();
    private readonly Dictionary<(Type, string), object> _singles = new();
    private readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, byte[]> _files = new();

    public List<SeedUser> Users { get; } = new();

    /// <summary>The server-sent event stream that handlers publish to.</summary>
    public EventStream Events { get; } = new();

    /// <summary>
    /// Reads {"Users":[...], "Models":{"TypeName":[...]}}; a type is named by its simple name, or
    /// by its full name where the simple name is not unique.
    /// </summary>
    public static Store Load(string path)
    {
        var store = new Store();
        using var root = System.Text.Json.JsonDocument.Parse(File.ReadAllText(path));
        store.Users.AddRange(JsonSerializer.DeserializeFromString<List<SeedUser>>(root.RootElement.GetProperty("Users").GetRawText()));
        foreach (var models in root.RootElement.GetProperty("Models").EnumerateObject())
        {
            var type = Model.GetType(models.Name) ?? Model.GetTypes().SingleOrDefault(t => t.Name == models.Name)
                ?? throw new InvalidOperationException($"seed.json names an unknown model type '{models.Name}'.");
            foreach (var item in (System.Collections.IEnumerable)JsonSerializer.DeserializeFromString(models.Value.GetRawText(), typeof(List<>).MakeGenericType(type)))
                store.Add(item);
        }
        return store;
    }

    public SeedUser FindUser(string userName) =>
        userName == null ? null : Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));

    public void Add(object entity)
    {
        lock (_lock) _entities.Add(entity);
    }

    public bool Remove(object entity)
    {
        lock (_lock) return _entities.Remove(entity);
    }

    /// <summary>The stored entities of type m or of a model type above or below it, as they are stored.</summary>
    public List<object> Stored(Type m)
    {
        lock (_lock) return _entities.Where(e => Related(e.GetType(), m)).ToList();
    }

    /// <summary>The entities of type m (or related to it), each as an m.</summary>
    public List<object> All(Type m) => Stored(m).Select(e => As(e, m)).ToList();

    /// <summary>The entity itself when it is an m (or m is abstract), else a new m with its values.</summary>
    public static object As(object entity, Type m) =>
        entity.GetType() == m || (m.IsAbstract && m.IsInstanceOfType(entity)) ? entity : Activator.CreateInstance(m).PopulateWith(entity);

    /// <summary>
    /// The one record of a model without a key (branding, security configuration) for the customer:
    /// the customer's own once saved, else the seeded one; with own, the customer's own (a copy of
    /// the seeded one where it has none yet), to be changed.
    /// </summary>
    public object Single(Type m, string customerId, bool own = false)
    {
        lock (_lock)
        {
            if (_singles.TryGetValue((m, customerId ?? ""), out var mine))
                return mine;
            var seeded = _entities.FirstOrDefault(e => Related(e.GetType(), m));
            if (!own)
                return seeded == null ? null : As(seeded, m);
            mine = seeded == null ? Activator.CreateInstance(m)
                : JsonSerializer.DeserializeFromString(JsonSerializer.SerializeToString(As(seeded, m), m), m);
            return _singles[(m, customerId ?? "")] = mine;
        }
    }

    /// <summary>The file kept with an entity (an upload its model holds no bytes for), or null.</summary>
    public byte[] FileOf(object entity) => _files.TryGetValue(entity, out var bytes) ? bytes : null;

    public void KeepFile(object entity, byte[] bytes) => _files.AddOrUpdate(entity, bytes);

    /// <summary>The stored entity of type m (or related to it) whose key is id.</summary>
    public object Find(Type m, string id) =>
        id == null ? null : Stored(m).FirstOrDefault(e => string.Equals(Values.Text(KeyOf(e)), id, StringComparison.OrdinalIgnoreCase));

    /// <summary>The first stored entity of any type whose key is id, preferring types named like hint.</summary>
    public object FindAny(string id, string hint)
    {
        lock (_lock)
            return _entities.Where(e => string.Equals(Values.Text(KeyOf(e)), id, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(e => hint.Contains(Stem(e.GetType()), StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
    }

    /// <summary>A model's name without "Model": ProjectModel is "Project".</summary>
    public static string Stem(Type t) => t.Name.EndsWith("Model") && t.Name.Length > 5 ? t.Name[..^5] : t.Name;

    /// <summary>
    /// The key of a model: Id, else {Stem}Id (CustomerModel.CustomerId), else its one *Id property
    /// (CustomerSettingModel.SettingId); null for a model without one.
    /// </summary>
    public static System.Reflection.PropertyInfo KeyProperty(Type t) =>
        t.GetProperty("Id") ?? t.GetProperty(Stem(t) + "Id") ?? SingleId(t.GetProperties());

    /// <summary>The one settable property of these named *Id, or null where there is none or more than one.</summary>
    public static System.Reflection.PropertyInfo SingleId(IEnumerable<System.Reflection.PropertyInfo> properties)
    {
        var ids = properties.Where(p => p.Name.EndsWith("Id") && p.CanWrite).Take(2).ToList();
        return ids.Count == 1 ? ids[0] : null;
    }

    public static object KeyOf(object entity) => KeyProperty(entity.GetType())?.GetValue(entity);

    /// <summary>A fresh key of the key property's type.</summary>
    public object NewKey(Type m)
    {
        var type = KeyProperty(m)?.PropertyType;
        if (type == typeof(Guid) || type == typeof(Guid?))
            return Guid.NewGuid();
        if (type == typeof(string))
            return Guid.NewGuid().ToString();
        if (type == typeof(int) || type == typeof(long))
            return Convert.ChangeType(Stored(m).Select(e => Convert.ToInt64(KeyOf(e))).DefaultIfEmpty(0).Max() + 1, type);
        return null;
    }

    /// <summary>
    /// Two model types share a store when one derives from the other (ProjectModel and
    /// ProjectsModel); the framework bases (PortalModel, object) join nothing.
    /// </summary>
    private static bool Related(Type a, Type b) =>
        a == b || (a.IsAssignableFrom(b) && !IsFramework(a)) || (b.IsAssignableFrom(a) && !IsFramework(b));

    private static bool IsFramework(Type t) => t == typeof(object) || t.Namespace == typeof(PortalModel).Namespace;
}
