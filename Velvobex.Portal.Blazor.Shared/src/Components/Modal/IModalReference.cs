/*
 * ModalSize maps each size to a CSS class held in its Description attribute, with Default having
 * none. IModalReference exposes a modal's awaitable result and two ways to close it.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal;

public enum ModalSize
{
    [Description("modal-xs")]
    ExtraSmall,

    [Description("modal-sm")]
    Small,

    [Description("")]
    Default,

    [Description("modal-lg")]
    Large,

    [Description("modal-xl")]
    ExtraLarge,

    [Description("modal-full")]
    FullSize,
}

public interface IModalReference
{
    Task<ModalResult> Result { get; }

    void Close();

    void Close(ModalResult result);
}
