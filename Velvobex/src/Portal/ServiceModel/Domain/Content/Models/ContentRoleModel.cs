/*
 * Link row pairing one content Guid with one role Guid, built on the shared PortalModel base.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models
{
    public class ContentRoleModel : Objects.PortalModel
    {
        public Guid ContentId { get; set; }
        public Guid RoleId { get; set; }
    }
}
