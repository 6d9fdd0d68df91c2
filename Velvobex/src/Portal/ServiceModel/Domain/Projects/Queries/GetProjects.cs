/*
 * Declares the request messages for looking up projects and their buildings, each bound to an
 * authenticated GET route with its own list of accepted roles. ServiceStack fills the public
 * properties from the query string or the route path. Most of them carry a UserContext Context.
 * Several also carry a CustomerId that is kept out of data mapping. The IQuery type arguments name
 * the result shape each request expects: a list, a single item or a scalar count.
 */
using FluentValidation;
using FluentValidation.Results;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using System.Collections.Generic;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using ServiceStack;
using DataAnnotations = ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Queries;

[ServiceStack.Velvobex.Authenticate, Route("/Project/GetBuildingsByProject", HttpMethods.Get)]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
public class GetBuildingsByProject : QueryList<BuildingModel>, IQuery<QueryList<BuildingModel>>, IUserBoundMessage
{
        /// <summary>
        /// Scoped and Assigned are independent flags; both are false when omitted.
        /// </summary>
        public bool Scoped { get; set; }
        public bool Assigned { get; set; }
        public string ProjectId { get; set; }
        public UserContext Context { get; set; }
    /// <summary>
    /// Ignore excludes CustomerId from ServiceStack's data mapping; the same marking recurs on each
    /// query carrying CustomerId.
    /// </summary>
    [DataAnnotations.Ignore]
        public string CustomerId { get; set; }
}

/// <summary>
/// This role list is narrower than the single-project variant and accepts only GodMode, KingMode
/// and Administrator.
/// </summary>
[ServiceStack.Velvobex.Authenticate, Route("/Project/GetBuildingsByProjects", HttpMethods.Get)]
[ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Administrator")]
public class GetBuildingsByProjects : QueryList<BuildingModel>, IQuery<QueryList<BuildingModel>>, IUserBoundMessage
{
        /// <summary>
        /// Being a GET request, ProjectIds arrives in the query string, where ServiceStack reads a
        /// comma-separated value such as ProjectIds=a,b into a two-item list.
        /// </summary>
        public List<string> ProjectIds { get; set; }
        public UserContext Context { get; set; }
}

/// <summary>
/// The {ProjectId} route segment fills ProjectId from the path, so /Project/GetProjectById/42 sets
/// ProjectId to "42".
/// </summary>
[ServiceStack.Velvobex.Authenticate, Route("/Project/GetProjectById/{ProjectId}", HttpMethods.Get)]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
public class GetProjectById : QuerySingleton<LevelModel>, IQuery<QuerySingleton<ProjectModel>>
{
        public string ProjectId { get; set; }
}

[ServiceStack.Velvobex.Authenticate, Route("/Project/GetProjects", HttpMethods.Get)]
[QueryData(DefaultTerm = QueryTerm.Or)]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor", "KingMode")]
public class GetProjects : QueryData<ProjectsModel>, IQuery<QueryList<ProjectsModel>>, IUserBoundMessage
{
        public string PinningFilter { get; set; }

        public string ProductFilter { get; set; }
    /// <summary>
    /// Nullable, so leaving IsPinning unset adds no pinning condition, while false is a real value.
    /// </summary>
    public bool? IsPinning { get; set; }
    public UserContext Context { get; set; }
    [DataAnnotations.Ignore]
    public string CustomerId { get; set; }

}

[ServiceStack.Velvobex.Authenticate, Route("/Project/GetProjectsByBuilding", HttpMethods.Get)]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
public class GetProjectsByBuilding : UserBoundPortalQuery<QueryList<ProjectModel>>
{

    public bool Assigned { get; set; }

    /// <summary>
    /// Pinning is a plain bool, so leaving it out sends false, unlike the nullable IsPinning on
    /// GetProjects.
    /// </summary>
    public bool Pinning { get; set; }
    public string BuildingId { get; set; }

    [DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}

[ServiceStack.Velvobex.Authenticate, Route("/Project/GetProjectsBySurveyTemplate", HttpMethods.Get)]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "KingMode", "GodMode", "Location Editor", "Survey Designer")]
public class GetProjectsBySurveyTemplate:QueryList<ProjectModel>, IQuery<QueryList<ProjectModel>>, IUserBoundMessage {

    public bool Scoped { get; set; }
    public bool Assigned { get; set; }
    public string SurveyTemplateId { get; set; }
    public UserContext Context { get; set; }
    [DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}

[ServiceStack.Velvobex.Authenticate, Route("/Project/GetBuildingsCountByProject", HttpMethods.Get)]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
public class GetBuildingsCountByProject: IQuery<ScalarResponse<int>>, IUserBoundMessage
{
    public string ProjectId { get; set; }
    public UserContext Context { get; set; }
}
