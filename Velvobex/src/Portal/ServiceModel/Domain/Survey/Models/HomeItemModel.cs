using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    /// <summary>A tile of the mobile client's home screen: a survey to start or an action to run.</summary>
    public class HomeItemModel : PortalModel
    {
        public string Title { get; set; }
        public string HelpText { get; set; }
        public ushort? Icon { get; set; }
        public string Colour { get; set; }
        public string Product { get; set; }
        public bool Enabled { get; set; }
        public Guid? DataGroupId { get; set; }
        public string DataGroupName { get; set; }
        public Guid? SurveyTemplateId { get; set; }
        public string SurveyTemplateName { get; set; }
        public HomeItemConfig Config { get; set; } = new();
        public string ConfigFunction => Config?.Function;
    }

    /// <summary>The grid row of a home item.</summary>
    public class HomeItemsModel : HomeItemModel
    {
    }

    public class HomeItemConfig
    {
        public string Function { get; set; }
        public string ConfirmationQuestion { get; set; }
        public HomeItemSingleInstance SingleInstance { get; set; }
    }

    public class HomeItemSingleInstance
    {
        public bool Enabled { get; set; }
        public string BackAction { get; set; }
    }
}
