/*
 * Describes one numbered, named layer of image points with a default colour and pin template, a
 * visibility flag, a work order link and a Deleted timestamp for soft removal. Points are removed
 * by stamping their Deleted time, and Clone gives a layer whose point list can change without
 * touching the original's.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

public class ImageLayer : ICloneable
{
    private ObservableCollection<ImagePoint> _points;
    public ImageLayer()
    {
        this.Id = Guid.NewGuid().ToString();
        this._points = new ObservableCollection<ImagePoint>();
        this.Visible = true;
        // Every new layer gets a placeholder template whose Id is the empty Guid string and whose
        // icon is location-dot from Icomoon, so DefaultPinTemplate starts non-null.
        this.DefaultPinTemplate = new PinTemplateModel() { Id = Guid.Empty.ToString(),Icon = new IconModel(){ Id = "location-dot",Source = IconSource.Icomoon} };
    }

    public string Id { get; set; }
    public int LayerNumber { get; set; }
    public string Name { get; set; }
    public string DefaultColour { get; set; } = "#000000";
    public bool Visible { get; set; }
    public PinTemplateModel DefaultPinTemplate { get; set; }
    public ObservableCollection<ImagePoint> Points { get => _points; set => _points = value; }
    public string WorkOrderId { get; set; }

    /// <summary>
    /// Excluded from data-contract serialization, so only WorkOrderId travels with the layer.
    /// </summary>
    [IgnoreDataMember]
    public WorkOrderModel WorkOrder { get; set; }
    public DateTimeOffset? Deleted { get; set; }

    /// <summary>
    /// The point is found by Id, not by reference, and must be in Points, since FirstOrDefault
    /// yields null otherwise; it stays in the list with Deleted set to the local time.
    /// </summary>
    public void DeletePoint(ImagePoint imagePoint)
    {
        Points.Where(x => x.Id == imagePoint.Id).FirstOrDefault().Deleted = DateTimeOffset.Now;
    }

    /// <summary>
    /// Copies every field into a new layer, overwriting the constructor's fresh Id and placeholder
    /// template. Points gets a new collection holding the same ImagePoint objects, and
    /// DefaultPinTemplate is shared, so editing a point or the template shows in both, while adding
    /// or removing points does not.
    /// </summary>
    public object Clone()
    {
        return new ImageLayer()
        {
            Id = Id,
            LayerNumber = LayerNumber,
            Name = Name,
            Visible = Visible,
            DefaultColour = DefaultColour,
            DefaultPinTemplate = DefaultPinTemplate,
            WorkOrderId = WorkOrderId,
            Deleted = Deleted,
            Points = new ObservableCollection<ImagePoint>(Points.ToList())
        };
    }
}
