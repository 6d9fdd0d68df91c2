/*
 * Drop-down filter contract exposing selected ids, child filter registration and an asynchronous
 * refresh.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvobex.Portal.ServiceModel;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;

public interface IDropDownFilter
{
    List<string> GetSelectedIds();

    void AddChild(IDropDownFilter child);

    Task Refresh();
}
