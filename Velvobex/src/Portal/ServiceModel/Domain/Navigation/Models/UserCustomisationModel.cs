using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Models
{
    /// <summary>A user's saved customisation of something named by Key.</summary>
    public class UserCustomisationModel : PortalModel
    {
        public string Key { get; set; }
        public string Customisation { get; set; }
    }
}
