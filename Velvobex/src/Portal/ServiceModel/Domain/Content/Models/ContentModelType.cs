/*
 * Holds the type names that ContentModel.GetContent compares, ignoring case, against a record's
 * Type to choose a content class.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Content.Models;

public class ContentModelType
{
    public static string Url => "Url";
    public static string Page => "Page";
    public static string Html => "Html";
    public static string Document => "Document";
    public static string Report => "Report";
    public static string Dashboard => "Dashboard";
}
