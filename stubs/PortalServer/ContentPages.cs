// Part of the stand-in for the portal's API server: the content pages a menu entry shows — saving a
// widget page's parameters, roles and publish window (UpdatePageContentCommand), a content item saved
// by its editor in Administration > Contents (name, definition and roles), the roles a content is
// assigned to, a stored external document's bytes (a video page's clip), kept as an
// ImagesStoreModel row of table "ExternalDocument" under the document's file name (its id is a whole
// number, which no Guid key holds), and the AutoQuery metadata a widget's editor reads (the
// ServiceModel's QueryData operations and the models they list).
using System.Reflection;
using Microsoft.AspNetCore.StaticFiles;
using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

public class ContentPages(Store store) : IHandler
{
    /// <summary>The request types deriving from QueryData&lt;T&gt;, each with its T.</summary>
    private static readonly List<(Type Request, Type Model)> Queries = Api.Requests
        .Select(t => (Request: t, Model: Listed(t))).Where(q => q.Model != null).ToList();

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case UpdatePageContentCommand save:
                var content = store.Find(typeof(ContentModel), save.Id) as ContentModel
                    ?? throw new ApiError(404, "NotFound", $"No content has the id {save.Id}.");
                var page = content.GetContent() as PageContent
                    ?? throw new ApiError(400, "NotAPage", $"{content.Name} is no page content.");
                page.Parameters = JsonSerializer.DeserializeFromString<Dictionary<string, string>>(save.ParametersAsJson)
                    .ToDictionary(p => p.Key, p => (dynamic)p.Value);
                content.Definition = JsonSerializer.SerializeToString(page);
                content.Name = save.Name ?? content.Name;
                (content.Publish, content.Expires) = (save.PublishDate, save.ExpiryDate);
                Assign(save.Id, save.SelectedRoleIds);
                return true;
            case UpdateContentCommand update:
                var edited = store.Find(typeof(ContentModel), update.Id) as ContentModel
                    ?? throw new ApiError(404, "NotFound", $"No content has the id {update.Id}.");
                // The editor's values go into the definition of the content's type (a report or
                // dashboard's ResourceId is its ReportId).
                var definition = edited.GetContent();
                Values.Copy(update, definition, v => v == null, "Id");
                if (definition is ReportContent report && update.GetType().GetProperty("ResourceId")?.GetValue(update) is Guid resource)
                    report.ReportId = resource;
                (edited.Name, edited.Url, edited.Definition) = (update.Name, update.Url, JsonSerializer.SerializeToString(definition, definition.GetType()));
                Assign(edited.Id, update.SelectedRoleIds);
                return true;
            case GetRolesByContent byContent:
                var assigned = Links(byContent.SelectedContentId).Select(l => l.RoleId.ToString()).ToHashSet(StringComparer.OrdinalIgnoreCase);
                var roles = store.All(typeof(RoleModel)).Cast<RoleModel>().Where(r => assigned.Contains(r.Id) == byContent.Assigned).ToList();
                answer = Answers.List(roles);
                return true;
            case GetExternalDocumentData data:
                var document = store.Find(typeof(ExternalDocumentModel), data.Id) as ExternalDocumentModel;
                var file = store.All(typeof(ImagesStoreModel)).Cast<ImagesStoreModel>()
                    .FirstOrDefault(f => f.TableName == "ExternalDocument" && document != null && f.PictureDetails == document.Filename)
                    ?? throw new ApiError(404, "NotFound", $"No document is stored under {data.Id}.");
                answer = new FileAnswer(file.Picture, new FileExtensionContentTypeProvider().TryGetContentType(document?.Filename ?? "", out var type)
                    ? type : "application/octet-stream", document?.Filename);
                return true;
            case AutoQueryMetadata:
                answer = new AutoQueryMetadataResponse
                {
                    // An operation's path is read below the client's own service root.
                    Config = new AutoQueryViewerConfig { ServiceBaseUrl = "" },
                    Operations = Queries.Select(q => new AutoQueryOperation
                    {
                        Request = q.Request.Name, From = q.Model.Name, To = q.Model.Name,
                        Routes = q.Request.GetCustomAttributes<RouteAttribute>(true).Select(r => new MetadataRoute { Path = r.Path, Verbs = r.Verbs }).ToList(),
                    }).ToList(),
                    Types = Queries.Select(q => q.Model).Distinct().Select(m => new MetadataType
                    {
                        Name = m.Name,
                        Properties = m.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                            .Select(p => new MetadataPropertyType { Name = p.Name, Type = p.PropertyType.Name }).ToList(),
                    }).ToList(),
                };
                return true;
        }
        return false;
    }

    /// <summary>The content is shown to these roles only.</summary>
    private void Assign(string contentId, List<string> roleIds)
    {
        foreach (var link in Links(contentId))
            store.Remove(link);
        foreach (var roleId in roleIds ?? new())
            store.Add(new ContentRoleModel { Id = Guid.NewGuid().ToString(), ContentId = Guid.Parse(contentId), RoleId = Guid.Parse(roleId) });
    }

    /// <summary>The T of the QueryData&lt;T&gt; a type derives from, or null.</summary>
    private static Type Listed(Type t) =>
        t == null ? null : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(QueryData<>) ? t.GetGenericArguments()[0] : Listed(t.BaseType);

    private List<ContentRoleModel> Links(string contentId) => store.Stored(typeof(ContentRoleModel)).Cast<ContentRoleModel>()
        .Where(l => string.Equals(l.ContentId.ToString(), contentId, StringComparison.OrdinalIgnoreCase)).ToList();
}
