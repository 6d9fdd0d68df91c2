/*
 * Wraps a stored content record whose Definition holds JSON and whose Type string picks the class
 * to deserialize it into. GetContent matches Type, ignoring case, against the six names in
 * ContentModelType and deserializes Definition with ServiceStack.Text. Any other Type yields a
 * placeholder HtmlContent. GetUrl uses the record's own Url first and otherwise reads the Url of
 * the deserialized content, which IsExternal then classifies by scheme. IsVisible tests the
 * Publish/Expires window against the current time.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models;

public class ContentModel : PortalModel
{
	public string Definition { get; set; }
	public string Type { get; set; }
	public string Name { get; set; }
	public string Url { get; set; }
	public bool IsNew { get; set; }
	public DateTimeOffset? Publish { get; set; }
	public DateTimeOffset? Expires { get; set; }

	/// <summary>
	/// The cast throws InvalidCastException when Type resolves to a class not assignable to T, for
	/// example asking for PageContent when Type is "Url".
	/// </summary>
	public T GetContent<T>() where T:IContentBase
    {
        return (T)GetContent();
    }
    public IContentBase GetContent()
    {
        Type contentType;
        if (string.Compare(this.Type, ContentModelType.Url, ignoreCase: true) == 0)
        {
            contentType = typeof(UrlContent);
        }
        else if (string.Compare(this.Type, ContentModelType.Page, ignoreCase: true) == 0)
        {
            contentType = typeof(PageContent);
        }
        else if (string.Compare(this.Type, ContentModelType.Html, ignoreCase: true) == 0)
        {
            contentType = typeof(HtmlContent);
        }
        else if (string.Compare(this.Type, ContentModelType.Document, ignoreCase: true) == 0)
        {
            contentType = typeof(DocumentContent);
        }
        else if (string.Compare(this.Type, ContentModelType.Report, ignoreCase: true) == 0)
        {
            contentType = typeof(ReportContent);
        }
        else if (string.Compare(this.Type, ContentModelType.Dashboard, ignoreCase: true) == 0)
        {
            contentType = typeof(DashboardContent);
        }
        else
            return new HtmlContent { Html = "Content Error", Url = "InvalidContent" };

        // Definition is deserialized again on every call; nothing is cached.
        return (IContentBase) ServiceStack.Text.JsonSerializer.DeserializeFromString(this.Definition, contentType);
    }

    public string GetUrl()
    {
        // GetContent and the JSON parse run only when Url is null.
        return this.Url ?? this.GetContent<IContentBase>().Url;
    }

    public bool IsExternal => GetUrlType(GetUrl()) == UrlType.External;

    public static UrlType GetUrlType(string url)
    {
	    if (url == null)
		    return UrlType.Unknown;

        return url.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) || url.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase)
			? UrlType.External
			: UrlType.Internal;
    }

    public static bool DoesTypeSupportExternal(string type)
    {
        return string.Compare(type, ContentModelType.Url, ignoreCase: true) == 0;
    }

    public bool IsVisible
    {
        get
        {
            // A null Publish or Expires defaults to now, so a record with neither set is visible.
            // With Publish set to tomorrow the record is hidden. An Expires equal to now still
            // passes the >= test.
            var now = DateTimeOffset.Now;

            if (this.Publish.GetValueOrDefault(now) > now)
                return false;

            return this.Expires.GetValueOrDefault(now) >= now;
        }
    }
}
