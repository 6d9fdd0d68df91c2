/*
 * Lists external document formats; values do not follow declaration order, so Png is 5.
 */
namespace Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models
{
    public enum ExternalDocumentType
    {
        Unknown = 0,

        Jpeg = 1,

        Png = 5,

        Pdf = 2,

        Word = 3,

        Powerpoint = 4
    }
}
