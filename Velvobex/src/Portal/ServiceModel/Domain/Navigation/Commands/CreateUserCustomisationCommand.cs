using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Commands
{
    /// <summary>Saves the signed-in user's customisation under Key, replacing an earlier one.</summary>
    [Route("/Navigation/CreateUserCustomisation", "POST")]
    [Authenticate]
    public class CreateUserCustomisationCommand : UserBoundPortalCommand
    {
        public string Key { get; set; }

        /// <summary>The customisation as its owner serialised it (JSON).</summary>
        public string Customisation { get; set; }
    }
}
