/*
 * Code-behind for a Blazor upload modal that keeps the accepted extensions and a FileUpload
 * reference, with a handler taking the browser's uploaded files.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;

namespace Velvobex.Portal.Blazor.Modals.Administration.Surveys
{
    public partial class ImportSurveyTemplateModal : ComponentBase
    {
        /// <summary>
        /// Extensions offered to the file picker; only ".xml" is listed.
        /// </summary>
        public List<string> acceptedFileType = new() { ".xml" };

       private FileUpload? _fileUpload;

       public async Task HandleUploadedTemplate(IReadOnlyList<IBrowserFile>? uploadedTemplate)
       {

       }


    }
}
