/*
 * Hosts an administration component of a type chosen at runtime inside a modal with a header, body
 * and footer, and wires the save and close buttons to that component. When HasSaveButton is true,
 * the component is rendered inside an EditForm together with data-annotation and web-service
 * validators; otherwise it is rendered bare. Reference captures hand the created component, this
 * modal and the web-service validator to one another, so errors raised by OnSave can be shown by
 * the validator. Button titles come from the localizer and are reset on every parameter set and
 * after closing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal.Command
{
    public class AdministrationModal : VelvobexModalBase
    {
        /// <summary>
        /// Assigned only by the reference capture inside the EditForm, so it stays null unless
        /// HasSaveButton has been true during a render.
        /// </summary>
        Blazor.Shared.Extensions.WebServiceValidator? webServiceValidator;
        private string saveTitle;
        private string closeTitle;

        [Inject]
        IStringLocalizer<AdministrationComponent> T { get; set; }
        [Parameter]
        public Type ComponentType { get; set; }
        [Parameter]
        public bool HasSaveButton { get; set; } = false;
        [Parameter]
        public string FormStyle { get; set; }


        /// <summary>
        /// Set by the reference capture in RenderComponent, so it is null until the hosted
        /// component has rendered once.
        /// </summary>
        public AdministrationComponent Component { get; set; }

        public object Model { get; set; }

        public AdministrationModal()
        {
            // A non-null Model from the start lets the body render and gives EditForm the Model it
            // requires.
            this.Model = new object();
        }


        protected override Task OnParametersSetAsync()
        {
            // Because Reset runs here, titles set through SetSaveTitle or SetCloseTitle last only
            // until the parent next supplies parameters.
            this.Reset();

            return base.OnParametersSetAsync();
        }        
        
        /// <summary>
        /// Called directly by the footer save button rather than through an EditForm submit, so the
        /// DataAnnotations validator does not gate it. Earlier service errors are cleared first. A
        /// WebServiceException from OnSave is shown by the validator and gives false, while any
        /// other exception propagates. The save button and the validator are both rendered only
        /// when HasSaveButton is true.
        /// </summary>
        protected async Task<bool> HandleValidSubmit()
        {
            this.webServiceValidator.ClearErrors();
            try
            {
                await Component.OnSave();
                return true;
            }
            catch (ServiceStack.WebServiceException ex)
            {
                this.webServiceValidator.DisplayErrors(ex);
            }

            return false;
        }

        /// <summary>
        /// If the component returns false, the modal stays open and the titles are not reset.
        /// </summary>
        protected async Task OnClose()
        {
            if (await Component.OnClose())
            {
                await Close();
            }            
        }

        RenderFragment RenderComponent() => builder => {
            builder.OpenComponent(0, this.ComponentType);
            // The cast requires ComponentType to derive from AdministrationComponent; otherwise
            // the capture throws InvalidCastException. The validator and this modal are assigned
            // here directly rather than cascaded from this modal. Without a save button, the
            // validator handed over may still be null.
            builder.AddComponentReferenceCapture(1, (inst) =>
            {
                this.Component = (AdministrationComponent)inst;
                this.Component.WebServiceValidator = this.webServiceValidator;
                this.Component.AdministrationModal = this;
            });
            builder.CloseComponent();
        };

        void Component_Error(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is ServiceStack.WebServiceException)
            {
                this.webServiceValidator.DisplayErrors((ServiceStack.WebServiceException)e.ExceptionObject);

            }
        }

        /// <summary>
        /// Changing HasSaveButton switches the body between the EditForm branch and bare rendering
        /// on the next render. Because the two branches use different sequence numbers, the hosted
        /// component is rebuilt under its new parent.
        /// </summary>
        public void ToggleSave(bool show)
        {
            this.HasSaveButton = show;
            this.StateHasChanged();
        }

        public void SetSaveTitle(string title)
        {
            this.saveTitle = title;
            this.StateHasChanged();
        }

        public void SetCloseTitle(string title)
        {
            this.closeTitle = title;
            this.StateHasChanged();
        }

        /// <summary>
        /// The modal instance is closed before the titles are reset, so the localized defaults are
        /// back in place for any later render.
        /// </summary>
        public async Task Close()
        {
            await this.ModalInstance.CloseAsync();
            this.Reset();
        }

        private void Reset()
        {
            this.saveTitle = T["SaveButton|Save"];
            this.closeTitle = T["CloseButton|Close"];
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(builder2 =>
            {
                builder2.OpenElement(2, "div");
                builder2.AddAttribute(3, "class", "modal-header header-elements-inline");
                builder2.OpenElement(4, "h5");
                builder2.AddAttribute(5, "class", "modal-title");
                // With Title "Users" the localizer key is "AdminTitleUsers|Users". This header div
                // sits inside ModalComponent's own modal-header div, so two nested elements carry
                // that class.
                builder2.AddContent(6, T["AdminTitle" + this.ModalInstance.Title + "|" + this.ModalInstance.Title].Value);
                builder2.CloseElement();
                builder2.CloseElement();
            }));
            builder.AddAttribute(7, "Body", (RenderFragment)(builder2 =>
            {
                if (this.Model != null)
                {
                    builder2.OpenComponent<Block>(8);
                    builder2.AddAttribute(9, "ShowOnLoad", false);
                    // Captures the Block instance into the Block property inherited from the base
                    // class.
                    builder2.AddComponentReferenceCapture(10, (value) =>
                    {
                        this.Block = (Block)value;
                    });
                    builder2.CloseComponent();
                    if (this.HasSaveButton)
                    {
                        builder2.OpenComponent<EditForm>(11);
                        builder2.AddAttribute(12, "Model", this.Model);
                        builder2.AddAttribute(13, "style", this.FormStyle);
                        builder2.AddAttribute(14, "ChildContent", (RenderFragment<EditContext>)(context => builder3 =>
                        {
                            builder3.OpenComponent<DataAnnotationsValidator>(15);
                            builder3.CloseComponent();
                            builder3.AddMarkupContent(16, "\r\n                    ");
                            builder3.OpenComponent<Blazor.Shared.Extensions.WebServiceValidator>(17);
                            builder3.AddComponentReferenceCapture(18, (value) =>
                            {
                                this.webServiceValidator = (Blazor.Shared.Extensions.WebServiceValidator)value;
                            });
                            builder3.CloseComponent();
                            builder3.AddMarkupContent(19, "\r\n                    ");
                            builder3.OpenComponent<ValidationSummary>(20);
                            builder3.CloseComponent();
                            builder3.AddMarkupContent(21, "\r\n\r\n                    ");
                            builder3.AddContent(22, RenderComponent());
                        }));
                        builder2.CloseComponent();
                    }
                    else
                    {
                        builder2.AddContent(23, RenderComponent());
                    }
                }
            }));
            builder.AddAttribute(24, "Footer", (RenderFragment)(builder2 =>
            {
                // The save button appears only when HasSaveButton is true, which matches the
                // EditForm branch of the body.
                if (this.HasSaveButton)
                {
                    builder2.OpenElement(25, "button");
                    builder2.AddAttribute(26, "type", "button");
                    builder2.AddAttribute(27, "class", "btn btn-success text-white");
                    builder2.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleValidSubmit()));
                    builder2.AddContent(29, this.saveTitle);
                    builder2.CloseElement();
                }
                builder2.OpenElement(30, "button");
                builder2.AddAttribute(31, "type", "button");
                builder2.AddAttribute(32, "class", "btn btn-danger text-white");
                builder2.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClose()));
                builder2.AddContent(34, this.closeTitle);
                builder2.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
