/*
 * Attribute that marks a component class as a modal, recording its display name, size, allowed
 * roles, authentication requirement, hidden flag and backdrop behaviour; a class can carry only
 * one.
 */
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components.Administration
{
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
    public class ModalAttribute : Attribute
    {
        public ModalAttribute(string name, ModalSize size = ModalSize.Large, string[] roles = null, bool requireAuthentication = true, bool hide = false, bool backdrop = true, bool keyboard = true)
        {
            Backdrop = backdrop;
            Name = name;
            Size = size;
            // A null roles argument becomes an empty array, so Roles is not null after
            // construction.
            Roles = roles ?? new string[] { };
            RequireAuthentication = requireAuthentication;
            Hide = hide;
        }

        public string Name { get; set; }

        public bool RequireAuthentication { get; set; }

        public string[] Roles { get; set; }

        public ModalSize Size { get; set; }

        public bool Hide { get; set; }

        /// <summary>False: a click beside the dialog does not cancel it.</summary>
        public bool Backdrop { get; set; }
    }

   
}
