/*
 * Classes a document as none, uploaded document or URL, with colours.
 */
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types;

public enum DocumentType 
{
    [HtmlColour("secondary")]
    None,

    [HtmlColour("purple")]
    Document,

    [HtmlColour("pink")]
    Url,
}
