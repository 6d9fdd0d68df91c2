/*
 * Says where an icon comes from: FontAwesome, Icomoon or custom.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Queries
{
    public enum IconSource
    {
        FontAwesome = 0,

        Icomoon = 1,

        Custom = 2
    }
}
