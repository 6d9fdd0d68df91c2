/*
 * Widget with an integer width and height and a Guid role list, which starts empty so it is not
 * null after construction.
 */
using System;
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models
{
    public class WidgetModel
    {
        public WidgetModel()
        {
            Roles = new List<Guid>();
        }
        public int Width { get; set; }
        public int Height { get; set; }
        public List<Guid> Roles { get; set; }
    }
}
