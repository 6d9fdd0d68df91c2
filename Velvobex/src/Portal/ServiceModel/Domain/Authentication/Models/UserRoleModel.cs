/*
 * Role entry that adds Name and Description to the PortalModel base and has no behaviour of its
 * own.
 */
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack.Text;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

public class UserRoleModel : PortalModel
{
    public string Name { get; set; }
    public string Description { get; set; }
}
