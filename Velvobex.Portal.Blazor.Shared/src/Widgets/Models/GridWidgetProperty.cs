namespace Velvobex.Portal.Blazor.Shared.Widgets.Models;

/// <summary>
/// One field of a grid widget's query: whether it shows, its column label, and what a click on
/// its value opens: a modal (type name and a template for its id) or else a web address template.
/// </summary>
public class GridWidgetProperty
{
    public string Name { get; set; }
    public bool Visible { get; set; }
    public string Label { get; set; }
    public string ModalType { get; set; }
    public string ModalParameter { get; set; }
    public string Url { get; set; }
}
