/*
 * Backs a Blazor modal that loads one home item by Id, copies it into a CreateUpdateHomeItem
 * request and posts that request back on a valid submit. OnParametersSetAsync builds the request
 * and sets the selected action type, product, survey template and back action, then gives a new
 * EditContext to the cascaded ModalInstance. The OnSelect handlers keep each selection field and
 * its matching request property in step. Survey templates are fetched only when needed: when the
 * stored item has a template, or when a survey action type is picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.FrameworkModel.Services;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Extensions;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings;

public partial class HomeItemModal : VelvobexComponentBase
{
    /// <summary>
    /// Parsed from hex (base 16) into a ushort code point. IconToHtml falls back to it when a
    /// request has no icon.
    /// </summary>
    internal static readonly ushort DefaultIcon = Convert.ToUInt16("EA94", 16);
    internal static readonly string DefaultIconColour = "#1a2542";

    [CascadingParameter] private ModalInstance ModalInstance { get; set; }

    [Parameter]
    public string Id { get; set; }

    private static IList<ActionType> _actionTypes;

    /// <summary>
    /// Built once on first use and shared by all instances. The survey entry is the only one with
    /// ShowSurvey set, which the Single call at load time depends on. The other entries are found
    /// by Code, which matches the stored Config.Function.
    /// </summary>
    internal static IList<ActionType> ActionTypes => _actionTypes ??= new ActionType[]
    {
        new()
        {
            Name = "Survey",
            Code = "Survey",
            ShowSurvey = true
        },
        new()
        {
            Name = "Building Editor",
            Code = "Building.List();"
        },
        new()
        {
            Name = "Project Editor",
            Code = "Project.List();"
        },
        new()
        {
            Name = "Corrective Actions",
            Code = "SurveyService.ShowCorrectiveActions();"
        }
    };

    private static IList<Product> _products;

    /// <summary>
    /// Stored items are matched to an entry by exact Code. A code that is not in this list makes
    /// loading throw.
    /// </summary>
    internal static IList<Product> Products => _products ??= new Product[]
    {
        new()
        {
            Code = "I",
            Name = "Insight"
        },
        new()
        {
            Code = "S",
            Name = "Service Master"
        }
    };

    /// <summary>
    /// Filled in OnInitializedAsync and shared by all instances. An entry is found by its Name, and
    /// that Name is also the value written into ConfigSingleInstanceBackAction.
    /// </summary>
    private static IList<BackAction> _backActions;

    private EditContext _editContext;
    private CreateUpdateHomeItem _updateHomeItemRequest;
    private ActionType _selectedActionType;
    private ReferenceObject _selectedSurveyTemplate;
    private Product _selectedProduct;
    private BackAction _selectedBackAction;
    /// <summary>
    /// True only while the selected action type has ShowSurvey set.
    /// </summary>
    private bool _showSurveyProperties;

    private IList<ReferenceObject> _surveyTemplates;

    private WebServiceValidator _webServiceValidator;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Built only when still null, so the first instance to initialise fills the list for every
        // later one. It must exist before OnParametersSetAsync looks up the back action.
        _backActions ??= new BackAction[]
        {
            new()
            {
                Name = "Do Nothing"
            },
            new()
            {
                Name = "Cancel"
            },
            new()
            {
                Name = "Complete"
            },
            new()
            {
                Name = "Complete Ignore Errors"
            },
            new()
            {
                Name = "Delete"
            }
        };
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        await ExecuteWithSpinner(async () =>
        {
            // The item is loaded and the request and EditContext are built only while
            // isFirstRender is true. A pass with it false leaves the request being edited
            // untouched.
            if (isFirstRender)
            {
                var homeItemQuery = await Client.GetAsync(new GetHomeItem
                {
                    Id = Id.AsGuid()
                });

                if (homeItemQuery.Item != null)
                {
                    // SingleInstance may be null. In that case Enabled becomes false and the back
                    // action stays null.
                    _updateHomeItemRequest = new CreateUpdateHomeItem
                    {
                        Id = homeItemQuery.Item.Id,
                        Title = homeItemQuery.Item.Title,
                        HelpText = homeItemQuery.Item.HelpText,
                        Icon = homeItemQuery.Item.Icon,
                        Product = homeItemQuery.Item.Product,
                        Colour = homeItemQuery.Item.Colour,
                        DataGroupId = homeItemQuery.Item.DataGroupId,
                        Enabled = homeItemQuery.Item.Enabled,
                        SurveyTemplateId = homeItemQuery.Item.SurveyTemplateId,

                        ActionType = homeItemQuery.Item.Config.Function,
                        ConfigConfirmationQuestion = homeItemQuery.Item.Config.ConfirmationQuestion,
                        ConfigSingleInstanceEnabled = homeItemQuery.Item.Config.SingleInstance?.Enabled ?? false,
                        ConfigSingleInstanceBackAction = homeItemQuery.Item.Config.SingleInstance?.BackAction
                    };

                    // Survey mode is chosen by the presence of a stored SurveyTemplateId, not by
                    // Config.Function.
                    if (homeItemQuery.Item.SurveyTemplateId != null)
                    {
                        await LoadSurveyTemplates();
                        _selectedSurveyTemplate = _surveyTemplates.FirstOrDefault(t => t.Id == homeItemQuery.Item.SurveyTemplateId!.Value);

                        // The template list leaves out deleted templates, so a stored id may have
                        // no match. A placeholder is added so the selector still shows an entry,
                        // while the request keeps the stored id.
                        if (_selectedSurveyTemplate == null)
                        {
                            _selectedSurveyTemplate = new ReferenceObject
                            {
                                Name = "Invalid Survey Template"
                            };

                            _surveyTemplates.Add(_selectedSurveyTemplate);
                        }

                        _selectedActionType = ActionTypes.Single(a => a.ShowSurvey);
                        // A missing back action falls back to "Do Nothing". For example, a null
                        // SingleInstance selects the first entry. The Name match is
                        // case-sensitive, and an unknown name throws below.
                        _selectedBackAction = _backActions.FirstOrDefault(b => b.Name == (homeItemQuery.Item.Config.SingleInstance?.BackAction ?? "Do Nothing"));

                        if (_selectedBackAction == null)
                        {
                            throw new ApplicationException($"Survey Home Item {homeItemQuery.Item.Id} is not set up correctly. Back Action {homeItemQuery.Item.Config.SingleInstance?.BackAction} is not recognised");
                        }

                        _showSurveyProperties = true;
                    }
                    else
                    {
                        // Codes are compared ignoring case, so a stored "building.list();" selects
                        // "Building Editor".
                        _selectedActionType = ActionTypes.FirstOrDefault(a => a.Code != null && a.Code.Equals(homeItemQuery.Item.Config.Function, StringComparison.InvariantCultureIgnoreCase));

                        if (_selectedActionType == null)
                        {
                            throw new ApplicationException($"Survey Home Item {homeItemQuery.Item.Id} is not set up correctly. Function {homeItemQuery.Item.Config.Function} is not recognised");
                        }
                    }

                    // The match is exact. A stored "I" selects Insight, but "i" leaves the
                    // selection null and throws.
                    _selectedProduct = Products.FirstOrDefault(p => p.Code == homeItemQuery.Item.Product);

                    if (_selectedProduct == null)
                    {
                        throw new ApplicationException($"Survey Home Item {homeItemQuery.Item.Id} is not set up correctly. Product {homeItemQuery.Item.Product} is not recognised");
                    }
                }
                else
                {
                    // New item: only Icon is set, and every selection field stays null until the
                    // user picks one.
                    _updateHomeItemRequest = new CreateUpdateHomeItem
                    {
                        Icon = DefaultIcon
                    };
                }

                // The form validates against this request, and the modal receives the same
                // EditContext.
                _editContext = new EditContext(_updateHomeItemRequest);
                ModalInstance.SetEditContext(_editContext);
            }
        });
    }

    protected async Task HandleValidSubmit()
    {
        // Server errors from an earlier attempt are removed before a new post.
        _webServiceValidator.ClearErrors();

        try
        {
            await ExecuteWithSpinner(async () =>
            {
                await Client.PostAsync(_updateHomeItemRequest);
            });

            // The modal closes only after the post succeeds. A WebServiceException keeps it open
            // and shows the errors; any other exception is not caught here.
            await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
        }
        catch (WebServiceException ex)
        {
            _webServiceValidator.DisplayErrors(ex);
        }
    }

    private async Task OnSelectActionType(ActionType actionType)
    {
        _selectedActionType = actionType;
        _updateHomeItemRequest.ActionType = actionType.Code;

        // Templates are fetched at most once, the first time a survey action is chosen.
        if (actionType.ShowSurvey && _surveyTemplates == null)
        {
            await LoadSurveyTemplates();
        }

        // Hiding the survey fields clears SurveyTemplateId; the other survey values stay in the
        // request as they are.
        if (!actionType.ShowSurvey)
        {
            _selectedSurveyTemplate = null;
            _updateHomeItemRequest.SurveyTemplateId = null;
        }

        _showSurveyProperties = actionType.ShowSurvey;
    }

    private async Task LoadSurveyTemplates()
    {
        var surveyTemplates = await Client.GetAsync(new GetSurveyTemplatesLight
        {
            All = true,
            Deleted = false
        });

        // Replaces the whole list, so any placeholder entry would be lost on a reload.
        _surveyTemplates = surveyTemplates.Results;
    }

    private void OnSelectProduct(Product product)
    {
        _selectedProduct = product;
        _updateHomeItemRequest.Product = product.Code;
    }

    private void OnSurveyTemplateSelected(ReferenceObject surveyTemplate)
    {
        _selectedSurveyTemplate = surveyTemplate;
        // Overwrites any stored template id, including one that was shown as the invalid
        // placeholder.
        _updateHomeItemRequest.SurveyTemplateId = surveyTemplate.Id;
    }

    private void OnSelectBackAction(BackAction action)
    {
        _selectedBackAction = action;
        // The Name is stored as the back action value; on load it is looked up again by the same
        // Name.
        _updateHomeItemRequest.ConfigSingleInstanceBackAction = action.Name;
    }

    private void OnDataGroupSelected(DataGroupModel dataGroup)
    {
        _updateHomeItemRequest.DataGroupId = dataGroup.Id.AsNullableGuid();
    }

    private async void PickIcon()
    {
        var result = await ShowModal<IconSelectorModal>(new { Source = IconSource.Icomoon });
        if (result?.Data is IconModel icon)
        {
            // Keeps the icon's first Unicode attribute element as its numeric code. A null result
            // or non-icon data leaves the current icon as it is.
            _updateHomeItemRequest.Icon = Convert.ToUInt16(icon.Attributes.Unicode[0]);
        }
    }

    private static string IconToHtml(ushort? icon)
    {
        // A null icon uses DefaultIcon. The ushort is turned into a single character, so the
        // markup renders the glyph itself.
        return $@"{Convert.ToChar(icon ?? DefaultIcon)}";
    }

    /// <summary>
    /// Code is written to the request's ActionType. Only the survey entry sets ShowSurvey.
    /// </summary>
    public class ActionType
    {
        public string Name { get; init; }
        public string Code { get; init; }
        public bool ShowSurvey { get; init; }
    }

    public class Product
    {
        public string Name { get; init; }
        public string Code { get; init; }
    }

    /// <summary>
    /// Identified only by Name, which doubles as the stored back action value.
    /// </summary>
    private class BackAction
    {
        public string Name { get; init; }
    }
}
