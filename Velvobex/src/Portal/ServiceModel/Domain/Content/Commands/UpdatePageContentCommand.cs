/*
 * Command updating a page's parameters as JSON text, along with its name, role ids and optional
 * publish and expiry times. Its validator requires an Id and a non-empty JSON string that
 * ServiceStack can parse into a string-keyed dictionary. The two dates are not checked against
 * each other.
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using ServiceStack.Text;
using FluentValidation;

using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    public class UpdatePageContentCommand : PortalCommand
    {
        public string ParametersAsJson { get; set; }
        public string Name { get; set; }
        public List<string> SelectedRoleIds { get; set; }
        public DateTimeOffset? PublishDate { get; set; }
        public DateTimeOffset? ExpiryDate { get; set; }
    }

    public class UpdatePageContentCommandValidator : AbstractValidator<UpdatePageContentCommand>
    {
        public UpdatePageContentCommandValidator()
        {
            RuleFor(v => v.Id).NotNull();

            RuleFor(v => v.ParametersAsJson).NotEmpty().WithName("Parameters");
            // Parsing is only a probe. The result is discarded, and any exception becomes a false
            // rule result, reported with the message "JSON is not valid."
            RuleFor(v => v.ParametersAsJson).Must(value => {
                try {
                    JsonSerializer.DeserializeFromString<Dictionary<string, dynamic>>(value);
                    return true;
                }
                catch {
                    return false;
                }
                
            }).WithMessage("JSON is not valid.");
        }
    }
}
