/*
 * Names how a value is rendered: ignored, image, date, enum or bool.
 */
namespace Velvobex.Portal.ServiceModel.Attributes
{
    public enum RenderType
    {
        Ignore = 0,
        Image = 1,
        Date = 2,
        DateTime = 3,
        Enum = 4,
        Bool = 5
    }
}
