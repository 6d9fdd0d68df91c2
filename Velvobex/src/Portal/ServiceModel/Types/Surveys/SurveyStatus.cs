using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types.Surveys
{
    /// <summary>
    /// Lists survey states with colours, numbered implicitly from Archived at 0.
    /// </summary>
    public enum SurveyStatus
    {
        [HtmlColour("secondary")]
        Archived = 0,

        [HtmlColour("secondary")]
        Completed,

        [HtmlColour("blue")]
        StartedOnDevice,

        /// <summary>
        /// Shares value 2 with StartedOnDevice, so InReview is 3 and Rejected is 6; converting 2
        /// back to a name gives only one of the two.
        /// </summary>
        [HtmlColour("blue")]
        StartedOnWeb = StartedOnDevice,

        [HtmlColour("warning")]
        InReview,

        [HtmlColour("secondary")]
        New,

        [HtmlColour("success")]
        Approved,

        [HtmlColour("danger")]
        Rejected,
    }
}
