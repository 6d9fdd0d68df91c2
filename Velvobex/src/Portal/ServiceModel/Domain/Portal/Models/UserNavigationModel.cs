/*
 * Response model that groups the content items and navigation items shown to a user.
 */
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Portal.Models
{
    public class UserNavigationModel
    {
        /// <summary>
        /// Both lists start empty, so a freshly built model serialises as empty arrays instead of
        /// nulls.
        /// </summary>
        public UserNavigationModel()
        {
            ContentItems = new List<ContentModel>();
            NavigationItems = new List<NavigationModel>();
        }
        /// <summary>
        /// Settable, so a caller can still assign null.
        /// </summary>
        public List<ContentModel> ContentItems { get; set; }
        public List<NavigationModel> NavigationItems { get; set; }
    }
}
