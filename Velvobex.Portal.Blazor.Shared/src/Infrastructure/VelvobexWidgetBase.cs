/*
 * Base classes for widgets. Title and Operation are component parameters that the Set methods can
 * also assign directly. SupportQuery defaults to false, and ConfigureWidgetInstance does nothing
 * unless it is overridden. OnEdit shows an editor modal with the widget instance and this widget,
 * then waits until the modal's Result completes. The generic subclass swaps the shared editor for
 * TWidgetEditor, shown full size.
 */
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using ServiceStack.Text;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Widgets;
using Velvobex.Portal.Blazor.Shared.Components.Modal;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    public abstract class VelvobexWidgetBase : VelvobexComponentBase, IWidget
    {
        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public string Operation { get; set; }

        public virtual bool SupportQuery { get => false; }

        /// <summary>
        /// Blazor overwrites a parameter set this way with the parent's value the next time the
        /// parent renders.
        /// </summary>
        public void SetOperation(string operation)
        {
            this.Operation = operation;
        }

        public void SetTitle(string title)
        {
            this.Title = title;
        }

        [Parameter]
        [IgnoreDataMember]
        public WidgetInstance WidgetInstance { get; set; }

        public virtual void ConfigureWidgetInstance(WidgetInstance instance)
        {
        }

        public virtual async Task OnEdit(WidgetInstance instance)
        {
            // The shared editor opens at extra-large size and receives this instance as WidgetInstance
            // and this widget as Widget.
            await this.Modal.Show<VelvobexWidgetBaseEditor>("Edit Widget", new { WidgetInstance = instance, Widget = this }, ModalSize.ExtraLarge).Result;
        }
    }

    [RuntimeSerializable]
    public abstract class VelvobexWidgetBase<TWidgetEditor> : VelvobexWidgetBase, IWidget where TWidgetEditor : ComponentBase
    {
        public override async Task OnEdit(WidgetInstance instance)
        {
            await this.Modal.Show<TWidgetEditor>("Edit Widget", new { WidgetInstance = instance, Widget = this }, ModalSize.FullSize).Result;
        }
    }
}
