/*
 * Lists the kinds of content page, numbered from 1 to 4.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    public enum PageType
    {
        Widget = 1,

        Report = 2,

        Dashboard = 3,

        Html = 4
    }
}
