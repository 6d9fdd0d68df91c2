// Part of the stand-in for the portal's API server: the Administration entries' requests that no
// convention answers — resetting a user's failed sign-ins and deleting a user, who belongs to what
// (users' roles and data groups, child data groups, a role's reports) as the assignment tabs read and
// save it, the data groups' Not Scoped filter, the location pickers' buildings of areas and levels of
// buildings, and the countries the framework knows. A building's levels and pinning projects as its tabs
// read and save them, and the Pin Explorer's buildings of the picked projects.
using System.Globalization;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Country.Commands;
using Velvobex.Portal.ServiceModel.Domain.Country.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

public class Administration : IHandler
{
    private const string Roles = "roles", Groups = "groups", Children = "children", Projects = "projects";

    private readonly Store store;

    /// <summary>What each id is linked to where no model holds it: a user's data groups, a group's child groups, a building's pinning projects.</summary>
    private readonly Dictionary<string, List<string>> _links = new();

    public Administration(Store store)
    {
        this.store = store;
        // A user's roles are the user model's Roles; a seeded user's are the very list sign-in reads,
        // so a role assigned takes effect when the user signs in again.
        foreach (var seeded in store.Users)
            if (store.Find(typeof(UserModel), seeded.UserId) is UserModel model)
                model.Roles = seeded.Roles ??= new();
    }

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case ResetUserLoginAttempts reset:
                User(reset.SelectedUserId).InvalidLoginAttempts = 0;
                return true;
            case DeleteUser delete:
                store.Remove(User(delete.SelectedUserId));
                store.Users.RemoveAll(u => u.UserId == delete.SelectedUserId);
                return true;
            case GetRolesByUser roles:
                answer = Split(All<RoleModel>(), r => Links(Roles, roles.SelectedUserId).Contains(r.Name), roles.Assigned);
                return true;
            case GetUsersByRole users:
                var role = All<RoleModel>().FirstOrDefault(r => r.Id == users.RoleId);
                answer = Split(All<UserModel>(), u => Links(Roles, u.Id).Contains(role?.Name), users.Assigned);
                return true;
            case GetReportsByRole reports:
                answer = Split(All<ResourceModel>().Where(r => r.Type == "report").Select(r => new ReportModel { Id = r.Id, Name = r.Name }),
                    r => ReportsOf(reports.RoleId).Any(l => l.ResourceId == r.Id), reports.Assigned);
                return true;
            case GetDataGroupsByUser groups:
                answer = Split(All<DataGroupModel>(), g => Links(Groups, groups.SelectedUserId).Contains(g.Id), groups.Assigned);
                return true;
            case GetUsersByDataGroup members:
                answer = Split(All<UserModel>(), u => Links(Groups, u.Id).Contains(members.DataGroupId), members.Assigned);
                return true;
            case GetChildDataGroups children:
                answer = Split(All<DataGroupModel>().Where(g => g.Id != children.DataGroupId), g => Links(Children, children.DataGroupId).Contains(g.Id), children.Assigned);
                return true;
            case GetBuildingsByAreas buildings:
                answer = Buildings(buildings.AreaIds, b => b.AreaId);
                return true;
            case GetBuildingsByProjects buildings:
                answer = Buildings(buildings.ProjectIds, b => b.ProjectId);
                return true;
            case GetLevelsByBuildings levels:
                var linked = All<LevelBuildingModel>().Where(l => levels.BuildingIds?.Contains(l.BuildingId) == true).Select(l => l.LevelId).ToHashSet();
                answer = Answers.List(All<LevelModel>().Where(l => linked.Contains(l.Id)));
                return true;
            case GetLevelsByBuilding levels:
                var ofBuilding = LevelsOf(levels.BuildingId).Select(b => b.LevelId).ToHashSet();
                answer = Split(All<LevelModel>(), l => ofBuilding.Contains(l.Id), levels.Assigned);
                return true;
            case GetLevelBuildings pairs:
                answer = Answers.List(All<LevelBuildingsModel>().Where(l => pairs.BuildingIds?.Contains(l.BuildingId) == true).Select(l =>
                {
                    l.Level = store.Find(typeof(LevelModel), l.LevelId) as LevelModel;
                    l.LevelCode = l.Level?.Code;
                    return l;
                }));
                return true;
            case GetProjectsByBuilding projects:
                answer = Split(All<ProjectModel>().Where(p => p.IsPinning || !projects.Pinning), p => Links(Projects, projects.BuildingId).Contains(p.Id), projects.Assigned);
                return true;
            case CreateAllCountries:
                foreach (var region in Regions())
                {
                    store.Add(new CountryModel
                    {
                        Id = Guid.NewGuid().ToString(), EnglishName = region.EnglishName, NativeName = region.NativeName,
                        ISOAlpha2Code = region.TwoLetterISORegionName, ISOAlpha3Code = region.ThreeLetterISORegionName,
                        Currency = region.CurrencyEnglishName, CurrencyCode = region.ISOCurrencySymbol,
                        CustomerId = Guid.TryParse(user?.CustomerId, out var customer) ? customer : Guid.Empty,
                    });
                }
                return true;

            // Saves that carry assignments: the links change here, the record itself is stored by the conventions.
            case CreateUserRequest create:
                // The new user's record is begun here to hold its roles; the conventions fill it in.
                if (create.Id != null && store.Find(typeof(UserModel), create.Id) == null)
                    store.Add(new UserModel { Id = create.Id });
                Assign(create.Id, create.RolesToAssign, create.RolesToUnassign, create.DataGroupsToAssign, create.DataGroupsToUnassign);
                // The credentials sign-in and the account actions read: the password given, the record's roles.
                store.Users.Add(new SeedUser
                {
                    UserId = create.Id, UserName = create.EmailAddress, Email = create.EmailAddress, Password = create.Password, CustomerId = create.CustomerId,
                    FullName = create.FullName, FirstName = create.FirstName, LastName = create.LastName, Roles = Links(Roles, create.Id),
                });
                return false;
            case UpdateUserRequest update:
                // A password typed in the dialog (not the one it was loaded with) is the user's new one.
                if (!string.IsNullOrEmpty(update.Password) && update.Password != (store.Find(typeof(UserModel), update.Id) as UserModel)?.Password)
                    foreach (var account in store.Users.Where(u => u.UserId == update.Id))
                        account.Password = update.Password;
                // The address is the user's sign-in name, as CreateUserRequest sets it.
                foreach (var account in store.Users.Where(u => u.UserId == update.Id))
                    (account.UserName, account.Email) = (update.EmailAddress, update.EmailAddress);
                Assign(update.Id, update.RolesToAssign, update.RolesToUnassign, update.DataGroupsToAssign, update.DataGroupsToUnassign);
                return false;
            case CreateUpdateRole save:
                // Users hold their roles by name: a renamed role keeps its members.
                var renamed = All<RoleModel>().FirstOrDefault(r => r.Id == save.Id && r.Name != save.Name)?.Name;
                foreach (var member in All<UserModel>().Select(u => Links(Roles, u.Id)))
                    if (renamed != null && member.Remove(renamed))
                        member.Add(save.Name);
                Members(Roles, save.Name, save.UsersToAssign, save.UsersToUnassign);
                foreach (var link in ReportsOf(save.Id).Where(l => save.ReportsToUnassign?.Any(r => r.Id == l.ResourceId) == true))
                    store.Remove(link);
                foreach (var report in (save.ReportsToAssign ?? new()).Where(r => !ReportsOf(save.Id).Any(l => l.ResourceId == r.Id)))
                    store.Add(new ResourceRole(report.Id, save.Id));
                return false;
            case CreateUpdateDataGroup group:
                Members(Groups, group.Id, group.UsersToAssign, group.UsersToUnassign);
                Change(Links(Children, group.Id), group.ChildDataGroupsToAssign?.Select(g => g.Id), group.ChildDataGroupsToUnassign?.Select(g => g.Id));
                return false;
            case CreateUpdateBuilding building:
                foreach (var link in LevelsOf(building.Id).Where(l => building.LevelsToUnassign?.Any(u => u.Id == l.LevelId) == true))
                    store.Remove(link);
                foreach (var level in (building.LevelsToAssign ?? new()).Where(a => !LevelsOf(building.Id).Any(l => l.LevelId == a.Id)))
                    store.Add(new LevelBuildingModel { Id = Guid.NewGuid().ToString(), LevelId = level.Id, BuildingId = building.Id });
                Change(Links(Projects, building.Id), building.ProjectsToAssign?.Select(p => p.Id), building.ProjectsToUnassign?.Select(p => p.Id));
                return false;
        }
        return false;
    }

    /// <summary>The reports a role is assigned to: the same rows as the roles of a report (ReportsAndDashboards).</summary>
    private List<ResourceRole> ReportsOf(string roleId) =>
        store.Stored(typeof(ResourceRole)).Cast<ResourceRole>().Where(l => l.RoleId == roleId).ToList();

    /// <summary>The level links of a building: the rows its Level Details tab lists.</summary>
    private List<LevelBuildingModel> LevelsOf(string buildingId) =>
        store.Stored(typeof(LevelBuildingModel)).Cast<LevelBuildingModel>().Where(l => Values.Same(l.BuildingId, buildingId)).ToList();

    /// <summary>The buildings of the picked areas or projects: every building where none is picked.</summary>
    private QueryList<BuildingModel> Buildings(List<string> picked, Func<BuildingModel, string> of) =>
        Answers.List(All<BuildingModel>().Where(b => picked?.Count is null or 0 || picked.Contains(of(b))));

    private List<T> All<T>() => store.All(typeof(T)).Cast<T>().ToList();

    private UserModel User(string id) =>
        (UserModel)store.Find(typeof(UserModel), id) ?? throw new ApiError(404, "NotFound", $"No user has the id {id}.");

    /// <summary>The links of an id under a relation: a user's role names are the user's Roles.</summary>
    private List<string> Links(string relation, string id)
    {
        if (relation == Roles)
            return store.Find(typeof(UserModel), id) is UserModel user ? user.Roles ??= new() : new();
        lock (_links)
        {
            var key = relation + ":" + id;
            return _links.TryGetValue(key, out var links) ? links : _links[key] = new();
        }
    }

    private static void Link(List<string> links, string id, bool linked)
    {
        links.Remove(id);
        if (linked)
            links.Add(id);
    }

    private static void Change(List<string> links, IEnumerable<string> assign, IEnumerable<string> unassign)
    {
        foreach (var id in assign ?? Enumerable.Empty<string>())
            Link(links, id, true);
        foreach (var id in unassign ?? Enumerable.Empty<string>())
            Link(links, id, false);
    }

    /// <summary>Links the users assigned to a role or group to it, and unlinks those unassigned.</summary>
    private void Members(string relation, string id, List<UserModel> assign, List<UserModel> unassign)
    {
        foreach (var member in assign ?? new())
            Link(Links(relation, member.Id), id, true);
        foreach (var member in unassign ?? new())
            Link(Links(relation, member.Id), id, false);
    }

    private void Assign(string userId, List<RoleModel> roles, List<RoleModel> noRoles, List<DataGroupModel> groups, List<DataGroupModel> noGroups)
    {
        Change(Links(Roles, userId), roles?.Select(r => r.Name), noRoles?.Select(r => r.Name));
        Change(Links(Groups, userId), groups?.Select(g => g.Id), noGroups?.Select(g => g.Id));
    }

    /// <summary>The items on one side of an assignment tab: those linked, or those not.</summary>
    private static QueryList<T> Split<T>(IEnumerable<T> items, Func<T, bool> linked, bool assigned) =>
        Answers.List(items.Where(i => linked(i) == assigned));


    /// <summary>Every country the framework's cultures name, once each.</summary>
    private static IEnumerable<RegionInfo> Regions() => CultureInfo.GetCultures(CultureTypes.SpecificCultures)
        .Select(c => new RegionInfo(c.Name))
        .Where(r => r.TwoLetterISORegionName.All(char.IsLetter))
        .GroupBy(r => r.TwoLetterISORegionName).Select(g => g.First()).OrderBy(r => r.EnglishName);
}
