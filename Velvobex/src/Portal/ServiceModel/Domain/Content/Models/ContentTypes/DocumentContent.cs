
/*
 * Content payload adding an integer document id to the base URL.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    [Serializable]
    public class DocumentContent : ContentBase
    {
        public int DocumentId { get; set; }
    }
}
