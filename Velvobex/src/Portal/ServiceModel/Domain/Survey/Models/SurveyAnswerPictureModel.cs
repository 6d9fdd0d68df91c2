/*
 * A picture kept with a survey answer, listed by thumbnail, picture type and the time it was
 * created.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    public class SurveyAnswerPictureModel
    {
        public string Id { get; set; }
        public byte[] Thumbnail { get; set; }
        public PictureTypeModel PictureType { get; set; }
        public DateTimeOffset Created { get; set; }
    }
}
