namespace Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces
{
    /// <summary>Marks a widget whose content can be refreshed from its card's refresh button.</summary>
    public interface IRefreshableWidget
    {
    }
}
