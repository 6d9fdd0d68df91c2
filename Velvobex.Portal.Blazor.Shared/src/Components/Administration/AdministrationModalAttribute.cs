/*
 * Attribute that tags a component class as an administration modal, adding a category, an icon, a
 * save-button flag and a form style to the base modal settings.
 */
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components.Administration
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class AdministrationModalAttribute : ModalAttribute
    {
        /// <summary>
        /// The base receives false for hide, but Hide is then overwritten with the caller's value.
        /// Backdrop keeps its default of true. FormStyle can only be set through a named argument.
        /// </summary>
        public AdministrationModalAttribute(string name, string category, string icon, ModalSize size = ModalSize.Large, bool hasSaveButton = true, string[] roles = null, bool requireAuthentication = true, bool hide = false) 
            : base(name, size, roles, requireAuthentication, false)
        {
            Category = category;
            Icon = icon;
            Size = size;
            HasSaveButton = hasSaveButton;
            Roles = roles ?? new string[] { };
            RequireAuthentication = requireAuthentication;
            Hide = hide;
        }

        public string Category { get; set; }

        public string Icon { get; set; }

        public bool HasSaveButton { get; set; }

        public string FormStyle { get; set; }
    }
}
