
/*
 * Page payload naming a type and holding a string-keyed parameter dictionary. The dictionary
 * starts empty, so callers can add parameters without a null check.
 */
using System;
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    [Serializable]
    public class PageContent : ContentBase
    {
        public PageContent()
        {
            Parameters = new Dictionary<string, dynamic>();
        }
        public string TypeName { get; set; }
        public Dictionary<string, dynamic> Parameters { get; set; }
    }
}
