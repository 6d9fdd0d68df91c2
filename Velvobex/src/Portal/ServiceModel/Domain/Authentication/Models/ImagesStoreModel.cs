/*
 * Holds picture bytes, their details, two optional ids and a table name, as returned by
 * GetProfilePictureForUser.
 */
using Velvobex.Portal.ServiceModel.Objects;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

public class ImagesStoreModel : PortalModel
{
    public byte[] Picture { get; set; }
    public string PictureDetails { get; set; }
    public Guid? PictureId { get; set; }
    public Guid? KeyGuid { get; set; }
    public string TableName { get; set; }
}
