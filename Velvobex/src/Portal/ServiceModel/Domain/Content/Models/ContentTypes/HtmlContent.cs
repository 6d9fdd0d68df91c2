/*
 * Content payload adding raw Html markup text to the base URL.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    [Serializable]
    public class HtmlContent : ContentBase
    {
        public string Html { get; set; }
    }
}
