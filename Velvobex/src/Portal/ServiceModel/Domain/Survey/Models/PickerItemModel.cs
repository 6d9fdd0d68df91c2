namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    /// <summary>One entry of a list picker question.</summary>
    public class PickerItemModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
