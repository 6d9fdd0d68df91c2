/*
 * URL payload whose settable External hides the base class's computed property, plus a ForceLoad
 * flag.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    [Serializable]
    public class UrlContent : ContentBase
    {
        public bool External { get; set; }

        public bool ForceLoad { get; set; }
    }
}
