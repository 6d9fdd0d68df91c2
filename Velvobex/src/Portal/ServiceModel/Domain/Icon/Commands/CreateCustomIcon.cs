/*
 * ServiceStack request DTO posted to /Icon/Create, accepted only from authenticated callers
 * holding the GodMode or Administrator role. It carries the new icon's name, code, picture and
 * picture metadata as plain strings, alongside whatever UserBoundPortalCommand supplies.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Messages;
using ServiceStack;
using ServiceStack.Velvobex;
using FluentValidation;
using FluentValidation.Validators;

namespace Velvobex.Portal.ServiceModel.Domain.Icon.Commands
{
    [Authenticate]
    [RequiresAnyRole("GodMode", "Administrator")]
    [Route("/Icon/Create", "POST")]
    public class CreateCustomIcon : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Picture { get; set; }
        public string Picture_Metadata { get; set; }
    }
}
