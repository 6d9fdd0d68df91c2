/*
 * Plain profile record for a user, with one helper that decides access from the status alone.
 */
using ServiceStack.Text;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

public class UserProfileModel
{
    public string UserProfileId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string JobTitle { get; set; }
    public string BuildingId { get; set; }
    public string LevelId { get; set; }
    public string LocationId { get; set; }
    public string CostCentreId { get; set; }
    /// <summary>
    /// Held as one string; this class does not parse it.
    /// </summary>
    public string CustomAttributes { get; set; }
    public string DeskNumber { get; set; }
    public string DeskPhoneNumber { get; set; }
    public string MobilePhoneNumber { get; set; }
    public string TimeZone { get; set; }
    public string Culture { get; set; }
    public string BuildingPassNumber { get; set; }
    public UserStatus Status { get; set; }

    /// <summary>
    /// Denies access only for Banned and Declined. Every other UserStatus value, including any
    /// added to the enum later, returns true.
    /// </summary>
    public bool HasAccess()
    {
        return Status != UserStatus.Banned && Status != UserStatus.Declined;
    }
}
