/*
 * Classes a URL as internal (0) or external (1), with -1 unknown.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Content.Models
{
    public enum UrlType
    {
        Unknown = -1,

        Internal = 0,

        External = 1
    }
}
