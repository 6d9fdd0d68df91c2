/*
 * Describes a request that updates a user's profile settings: contact details, job title, desk and
 * pass numbers, and the ids of the building, level, location and cost centre they are placed in.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
public interface IUserSettingsRequest
{
    string Id { get; set; }
    public string EmailAddress { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string JobTitle { get; set; }
    public string Postcode { get; set; }
    public string DeskNumber { get; set; }
    public string DeskPhoneNumber { get; set; }
    public string MobilePhoneNumber { get; set; }
    public string BuildingId { get; set; }
    public string LevelId { get; set; }
    public string LocationId { get; set; }
    public string CostCentreId { get; set; }
    public string BuildingPassNumber { get; set; }
}
