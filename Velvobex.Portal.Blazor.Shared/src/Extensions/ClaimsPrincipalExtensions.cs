/*
 * Role checks on a ClaimsPrincipal. A null principal counts as having no role, and the combined
 * check passes when either single role test passes.
 */
using System.Security.Claims;

namespace Velvobex.Portal.Blazor.Shared.Extensions
{
    public static class ClaimsPrincipalExtensions
    {
        public static bool IsVelvobexAdmin(this ClaimsPrincipal principal)
        {
            if (principal == null)
            {
                return false;
            }

            return principal.IsInRole("GodMode");
        }

        public static bool IsPartnerAdmin(this ClaimsPrincipal principal)
        {
            if (principal == null)
            {
                return false;
            }

            return principal.IsInRole("KingMode");
        }

        /// <summary>
        /// Both called methods handle null, so a null principal also yields false here.
        /// </summary>
        public static bool IsVelvobexOrPartnerAdmin(this ClaimsPrincipal principal) => principal.IsVelvobexAdmin() || principal.IsPartnerAdmin();
    }
}
