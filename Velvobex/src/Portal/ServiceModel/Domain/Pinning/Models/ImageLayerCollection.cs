/*
 * Holds the layers drawn over one image, together with canvas size, two icon scales and per-prefix
 * counters. Layers are looked up by LayerNumber or by the id of a point they hold, and
 * GetPointIndex hands out running numbers from PointIndexes, which Clone shares between original
 * and copy.
 */
using System.Collections.ObjectModel;
using Velvobex.Portal.Blazor.Shared.Components.ImageViewer;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

public class ImageLayerCollection : ICloneable
{
    public ImageLayerCollection()
    {
        this.Layers = new ObservableCollection<ImageLayer>();
    }
    public ImageLayerCollection(int canvasWidth, int canvasHeight) 
    { 
        this.Layers = new ObservableCollection<ImageLayer>();
        this.CanvasHeight = canvasHeight;
        this.CanvasWidth = canvasWidth;
    }
    public ObservableCollection<ImageLayer> Layers { get; set; }

    public float IconScale { get; set; }

    public float AlternateIconScale { get; set; }
        
    public int? CanvasWidth { get; set; }

    public int? CanvasHeight { get; set; }

	public Dictionary<string, int> PointIndexes { get; set; }

    public object Clone()
    {
        var clone = new ImageLayerCollection
        {
            Layers = Layers,
            CanvasWidth = CanvasWidth,
            CanvasHeight = CanvasHeight,
            PointIndexes = PointIndexes,
            IconScale = IconScale,
            AlternateIconScale = AlternateIconScale
        };

        // Replaces the Layers reference set in the initializer with per-layer clones, so the
        // copy's layer objects and point lists are its own; a non-null PointIndexes stays the same
        // dictionary instance, so counters advance in both.
        clone.Layers = new ObservableCollection<ImageLayer>(Layers.Select(layer => (ImageLayer)layer.Clone()).ToList());

        return clone;
    }

    /// <summary>
    /// Matches on LayerNumber, not on position in Layers: returns the first layer with that number,
    /// or null when none has it.
    /// </summary>
    public ImageLayer GetLayer(int index)
    {
        return Layers.FirstOrDefault(x => x.LayerNumber == index);
    }

    /// <summary>
    /// Scans every layer's points in order and returns the first layer holding pointId, or null;
    /// points stamped Deleted still match.
    /// </summary>
    public ImageLayer GetLayerFromPoint(string pointId)
    {
        foreach (var layer in Layers)
        {
            foreach (var point in layer.Points)
            {
                if (point.Id == pointId) return layer;
            }
        }
        return null;
    }

    /// <summary>
    /// Each call advances the counter for prefix and returns it, so the first call for a prefix
    /// yields 1 and the next yields 2. PointIndexes is created on first use when it is null.
    /// </summary>
    public int GetPointIndex(string prefix)
    {
        if (PointIndexes == null)
        {
            PointIndexes = new Dictionary<string, int>();
        }

        if (PointIndexes.ContainsKey(prefix))
        {
            PointIndexes[prefix]++;
        }
        else
        {
            PointIndexes.Add(prefix, 1);
        }

        return PointIndexes[prefix];
    }

}
