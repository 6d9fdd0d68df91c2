/*
 * Turns navigation prevention on or off through one asynchronous call.
 */
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.History
{
    public interface IHistoryService
    {
        Task SetPreventNavigation(bool preventNavigation);
    }
}
