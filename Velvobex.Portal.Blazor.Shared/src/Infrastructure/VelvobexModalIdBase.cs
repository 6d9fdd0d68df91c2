/*
 * Modal base that loads its model by Id. The constructor starts with an empty T and Loading set to
 * true. Each parameter update, unless the modal is closed, reloads when Id is non-blank and
 * differs from the model's Id. It falls back to a new T when the load returns null, then runs
 * LoadAdditional and clears Loading.
 */
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    public abstract class VelvobexModalIdBase<T> : VelvobexModalBase where T : PortalModel, new()
    {
        public VelvobexModalIdBase()
        {
            this.Model = new T();
            this.Loading = true;
        }
        
        public bool Loading { get; private set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public T Model { get; set; }

        protected override async Task OnParametersSetAsync()
        {
            if (this.ModalInstance.IsClosed)
            {
                // Returning here leaves Loading unchanged and skips the base handler.
                return;
            }

            // A blank Id keeps the current model, so Loading ends with the empty T from the
            // constructor.
            if (!string.IsNullOrWhiteSpace(this.Id) && (this.Model is null || this.Model.Id != this.Id))
            {
                this.Model = await this.LoadModel(this.Id);
                if (this.Model is null)
                {
                    this.Model = new T();
                }

                // Runs even when LoadModel returned null and the model was replaced by an empty T.
                await this.LoadAdditional();
            }

            await base.OnParametersSetAsync();
            this.Loading = false;
        }

        protected abstract Task<T> LoadModel(string id);

        protected abstract Task LoadAdditional();
    }
}
