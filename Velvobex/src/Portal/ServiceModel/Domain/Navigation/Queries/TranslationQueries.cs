using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

// The translation dialog reads these from the Navigation.Queries namespace.
namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Queries
{
    /// <summary>
    /// The interface texts with the customer's own wording where set; the grid filters on
    /// KeyContains, DefaultValueContains, ValueContains (one search text, any of them matching)
    /// and PageIn.
    /// </summary>
    [Authenticate]
    [RequiresAnyRole(
        nameof(PortalRole.KingMode),
        nameof(PortalRole.GodMode),
        nameof(PortalRole.Administrator))]
    [Route("/CustomerTranslations", Verbs.GET)]
    [QueryData(QueryTerm.Or)]
    public class GetCustomerTranslations : QueryData<CustomerTranslationsModel>, IQuery<QueryList<CustomerTranslationsModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }

    /// <summary>The distinct pages (the key part before the underscore) of the translations.</summary>
    [Authenticate]
    [RequiresAnyRole(
        nameof(PortalRole.KingMode),
        nameof(PortalRole.GodMode),
        nameof(PortalRole.Administrator))]
    [Route("/TranslationPages", Verbs.GET)]
    public class GetTranslationPages : IQuery<List<string>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }
}
