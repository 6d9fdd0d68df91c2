/*
 * Create-or-edit message for navigation pages, answered with a ScalarResponse<string>, carrying
 * tree position, display fields, page type, resource id and role changes. Its validator always
 * requires a name. For non-folders it also requires a page type and a non-null URL. It requires a
 * resource id whenever the type is Report or Dashboard.
 */
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;

using System.Collections.Generic;
using System.Linq.Expressions;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("Portal Designer", "GodMode")]
    [ServiceStack.Velvobex.Authenticate]
    public class UpdatePageCommand : UserBoundPortalQuery<ScalarResponse<string>>
    {
        public string ParentNavigationId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Icon { get; set; }
        public bool IsFolder { get; set; }
        public PageType? PageType { get; set; }
        public string ResourceId { get; set; }

        public List<RoleModel> RolesToAssign { get; set; }
        public List<RoleModel> RolesToUnassign { get; set; }
    }

    public class UpdatePageValidator : AbstractValidator<UpdatePageCommand>
    {
        public UpdatePageValidator()
        {
            RuleFor(r => r.Name).NotEmpty().WithName("Name");

            When(r => !r.IsFolder, () =>
            {
                RuleFor(r => r.PageType).NotEmpty().WithName("Page type");
                // NotNull rather than NotEmpty, so an empty string passes as the URL of a
                // non-folder page.
                RuleFor(r => r.Url).NotNull().WithName("Url");
            });

            // This condition and the Dashboard one do not test IsFolder, so a folder whose
            // PageType is Report still needs a ResourceId.
            When(r => r.PageType == PageType.Report, () => {
                RuleFor(r => r.ResourceId).NotEmpty().WithName("Report");
            });

            When(r => r.PageType == PageType.Dashboard, () => {
                RuleFor(r => r.ResourceId).NotEmpty().WithName("Dashboard");
            });
        }
    }
}
