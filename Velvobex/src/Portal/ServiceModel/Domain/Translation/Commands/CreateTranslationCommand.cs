/*
 * Declares the POST request at /Translation/Add that creates a translation from a Key and Value,
 * marked [NoAuthenticate].
 */
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Commands;

[NoAuthenticate]
[Route("/Translation/Add", Verbs.POST)]
public class CreateTranslationCommand : PortalCommand
{
    public string Key { get; set; }
    public string Value { get; set; }
}
