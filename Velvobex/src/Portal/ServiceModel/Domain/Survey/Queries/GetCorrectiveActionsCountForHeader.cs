/*
 * Declares an authenticated GET request that asks for the corrective action count of one survey
 * header. The count comes back as a ScalarResponse<int>.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Queries;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries;

[Authenticate]
[Route("/GetCorrectiveActionsCountForHeader/{SurveyHeaderId}", Verbs.GET)]
public class GetCorrectiveActionsCountForHeader : UserBoundPortalQuery<ScalarResponse<int>>
{
    /// <summary>
    /// Filled from the {SurveyHeaderId} route segment.
    /// </summary>
    public string SurveyHeaderId { get; set; }
}
