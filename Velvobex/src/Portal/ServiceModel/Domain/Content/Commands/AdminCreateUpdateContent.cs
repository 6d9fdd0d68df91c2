/*
 * POST command at /Content/AdminAdd carrying a content item's name, type, definition and URL, plus
 * lists of roles to add and remove. It is paired with a FluentValidation validator over the four
 * strings, and its only role attribute names GodMode.
 */
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;

using System;
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode")]
    [Route("/Content/AdminAdd", "POST")]
    public class AdminCreateUpdateContent : UserBoundPortalCommand
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Definition { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Neither role list has a validation rule, so a null or empty list passes validation.
        /// </summary>
        public List<RoleModel> RolesToAssign { get; set; }
        public List<RoleModel> RolesToUnassign { get; set; }
    }

    public class AdminCreateUpdateContentValidator : AbstractValidator<AdminCreateUpdateContent>
    {
        public AdminCreateUpdateContentValidator()
        {
            // For strings, FluentValidation's NotEmpty fails on null, an empty string or
            // whitespace only. A request with any of these four fields blank is therefore
            // rejected.
            RuleFor(v => v.Name).NotEmpty();
            RuleFor(v => v.Type).NotEmpty();
            RuleFor(v => v.Url).NotEmpty();
            RuleFor(v => v.Definition).NotEmpty();
        }
    }
}
