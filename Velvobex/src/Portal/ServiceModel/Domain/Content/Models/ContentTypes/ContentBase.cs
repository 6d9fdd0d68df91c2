/*
 * Serializable root for content payloads that hold a URL. External is computed and is true only
 * when Url is non-empty and ContentModel.GetUrlType classifies it as External.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    [Serializable]
    public abstract class ContentBase : IContentBase
    {
        public string Url { get; set; }

        public bool External { get => !string.IsNullOrEmpty(Url) && ContentModel.GetUrlType(Url) == UrlType.External; }
    }
}
