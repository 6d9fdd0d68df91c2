/*
 * Holds one read/write Edit flag with no further logic.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.Widgets.Services;

public class EditorService
{
    public bool Edit { get; set; }
}
