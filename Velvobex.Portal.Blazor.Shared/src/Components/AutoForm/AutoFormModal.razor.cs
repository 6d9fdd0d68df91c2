/*
 * Builds an edit dialog for any TModel at runtime by reflection, with no hand-written markup.
 * OnParametersSetAsync reads a generic AutoFormAttribute on TModel to choose the get and set
 * request types, loads an existing item when Id is set, or else starts from a new TModel, and then
 * overlays Parameters. BuildRenderTree lays the attributed properties out in Bootstrap rows inside
 * an EditForm bound to the set request. Save posts that request and closes the modal with true,
 * showing server validation errors if the post fails. Close returns false.
 */
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Interfaces;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Components.AutoForm;

public class AutoFormModal<TModel> : VelvobexComponentBase where TModel : class, new()
{
   /// <summary>
   /// Supplied by the enclosing modal host; both the save and close paths use it to end the dialog
   /// with a result.
   /// </summary>
   [CascadingParameter]
    private ModalInstance ModalInstance
    {
        get;
        set;
    }

    [Parameter]
    public string Id { get; set; }

    [Parameter]
    public Dictionary<string, object> Parameters { get; set; }

    /// <summary>
    /// Stays null until OnParametersSetAsync has run, and the render skips the whole form while it
    /// is null.
    /// </summary>
    private EditContext editContext;
    private TModel model;
    /// <summary>
    /// Filled by the component reference capture while the form renders, so it is still null before
    /// the first render that includes the EditForm.
    /// </summary>
    private WebServiceValidator webServiceValidator;

    private IAutoFormGetRequest getRequest;
    private IAutoFormSetRequest<TModel> setRequest;

    /// <summary>
    /// Attributed properties grouped by their Row value, where each group becomes one Bootstrap
    /// row.
    /// </summary>
    private IEnumerable<IGrouping<int, KeyValuePair<AutoFormPropertyAttribute, PropertyInfo>>> properties;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenElement(2, "h5");
            header.AddAttribute(3, "class", "modal-title");
            header.AddContent(4, T["AutoFormLabel|" + typeof(TModel).GetDescription()].Value);
            header.CloseElement();
        }));
        builder.AddAttribute(5, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<Block>(6);
            body.AddAttribute(7, "ShowOnLoad", false);
            body.AddComponentReferenceCapture(8, value => Block = (Block)value);
            body.CloseComponent();
            // The first render can happen before OnParametersSetAsync finishes its awaited load,
            // so only the Block is shown until the context exists.
            if (editContext is not null)
            {
                body.OpenComponent<EditForm>(9);
                body.AddAttribute(10, "EditContext", editContext);
                body.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(12);
                    form.CloseComponent();
                    form.OpenComponent<WebServiceValidator>(14);
                    form.AddComponentReferenceCapture(15, value => webServiceValidator = (WebServiceValidator)value);
                    form.CloseComponent();
                    form.OpenComponent<ValidationSummary>(17);
                    form.CloseComponent();
                    if (setRequest.Model is not null)
                    {
                        foreach (var row in properties)
                        {
                            form.OpenElement(18, "div");
                            form.AddAttribute(19, "class", "row");
                            foreach (var property in row)
                            {
                                form.OpenElement(20, "div");
                                // Splits the 12-column grid evenly with integer division: a row of
                                // 3 properties gives col-md-4, and a row of 5 gives col-md-2.
                                form.AddAttribute(21, "class", "col-md-" + (12 / row.Count()));
                                form.OpenElement(22, "div");
                                form.AddAttribute(23, "class", "form-group");
                                form.OpenElement(24, "label");
                                // The localizer key puts the property name and a default text
                                // together, separated by a pipe. The default text is the
                                // description when one is set, or else the property name.
                                form.AddContent(25, T["AutoForm" + property.Value.Name + "Label|" + (string.IsNullOrWhiteSpace(property.Value.GetDescription()) ? property.Value.Name : property.Value.GetDescription())].Value);
                                form.AddContent(26, ":");
                                form.CloseElement();
                                // Only string, int and int? properties get an input. A property of
                                // any other type still gets its label but no editor.
                                if (property.Value.PropertyType == typeof(string))
                                {
                                    form.OpenComponent<InputText>(27);
                                    form.AddAttribute(28, "class", "form-control");
                                    // Compiles the accessor and invokes it to read the current
                                    // value from the model for this render.
                                    form.AddAttribute(29, "Value", GetStringExpression(property.Value).Compile().Invoke());
                                    // The expression targets the model instance itself, so
                                    // validation messages for this field attach to that object and
                                    // property.
                                    form.AddAttribute(30, "ValueExpression", GetStringExpression(property.Value));
                                    // Writes the edited value back onto the model by reflection.
                                    // The next render reads it again through the compiled
                                    // expression.
                                    form.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, v => property.Value.SetProperty(setRequest.Model, v)));
                                    form.CloseComponent();
                                }
                                if (property.Value.PropertyType == typeof(int))
                                {
                                    form.OpenComponent<InputNumber<int>>(32);
                                    form.AddAttribute(33, "class", "form-control");
                                    form.AddAttribute(34, "Value", GetIntExpression(property.Value).Compile().Invoke());
                                    form.AddAttribute(35, "ValueExpression", GetIntExpression(property.Value));
                                    form.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<int>(this, v => property.Value.SetProperty(setRequest.Model, v)));
                                    form.CloseComponent();
                                }
                                if (property.Value.PropertyType == typeof(int?))
                                {
                                    form.OpenComponent<InputNumber<int?>>(37);
                                    form.AddAttribute(38, "class", "form-control");
                                    form.AddAttribute(39, "Value", GetIntNullableExpression(property.Value).Compile().Invoke());
                                    form.AddAttribute(40, "ValueExpression", GetIntNullableExpression(property.Value));
                                    form.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => property.Value.SetProperty(setRequest.Model, v)));
                                    form.CloseComponent();
                                }
                                form.CloseElement();
                                form.CloseElement();
                            }
                            form.CloseElement();
                        }
                    }
                }));
                body.CloseComponent();
            }
        }));
        builder.AddAttribute(42, "Footer", (RenderFragment)(footer =>
        {
            footer.OpenElement(43, "button");
            footer.AddAttribute(44, "type", "submit");
            footer.AddAttribute(45, "class", "btn btn-success text-white");
            footer.AddAttribute(46, "onclick", new Func<Task<bool>>(HandleValidSubmit));
            footer.AddContent(47, T["Global_Save|Save"].Value);
            footer.CloseElement();
            footer.OpenElement(49, "button");
            footer.AddAttribute(50, "type", "button");
            footer.AddAttribute(51, "class", "btn btn-danger text-white");
            footer.AddAttribute(52, "onclick", new Func<Task>(OnClose));
            footer.AddContent(53, T["Global_Close|Close"].Value);
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        // Takes the generic arguments of the first AutoFormAttribute<,,> on TModel, using index 1
        // for the get request and index 2 for the set request. A TModel without this attribute
        // makes FirstOrDefault return null and the GetType call throw.
        var autoFormTypes = typeof(TModel).GetCustomAttributes()
            .FirstOrDefault(a => a.GetType().IsGenericType && a.GetType().GetGenericTypeDefinition() == typeof(AutoFormAttribute<,,>))
            .GetType().GetGenericArguments();

        // Activator needs public parameterless constructors on both request types.
        getRequest = (IAutoFormGetRequest)Activator.CreateInstance(autoFormTypes[1]);
        setRequest = (IAutoFormSetRequest<TModel>)Activator.CreateInstance(autoFormTypes[2]);

        // A blank Id means a new record, so nothing is fetched.
        if (!string.IsNullOrWhiteSpace(Id))
        {
            getRequest.Id = Id;
            var getResponse = await Client.GetAsync<QuerySingleton<TModel>>(getRequest);
            if (getResponse is not null && getResponse.Item is not null)
            {
                setRequest.Model = getResponse.Item;
            }
        }

        // Reached with no model both when Id is blank and when the fetch returned no item.
        if (setRequest.Model is null)
        {
            setRequest.Model = new TModel();
        }

        if (Parameters is not null)
        {
            // Runs after the load, so entries in Parameters override the values that were fetched.
            Parameters.PopulateInstance(setRequest.Model);
        }

        // GroupBy keeps the order in which each Row value first appears among the properties; it
        // does not sort the rows by number.
        properties = typeof(TModel).GetAllProperties().Where(p => p.GetCustomAttribute<AutoFormPropertyAttribute>() is not null)
                .Select(p => new KeyValuePair<AutoFormPropertyAttribute, PropertyInfo>(p.GetCustomAttribute<AutoFormPropertyAttribute>(), p)).GroupBy(p => p.Key.Row, p => p);

        // A new context on every parameter set drops any earlier field state and validation
        // messages.
        editContext = new EditContext(setRequest);

        await base.OnParametersSetAsync();
    }

    protected async Task<bool> HandleValidSubmit()
    {
        // Clears messages from an earlier failed save so that only the current server response is
        // shown.
        webServiceValidator.ClearErrors();
        try
        {
            await ExecuteWithSpinner(async () =>
            {
                await Client.PostAsync<IAutoFormSetRequest<TModel>>(setRequest);
            });

            // Reached only when the post did not throw. The true result tells the caller that the
            // record was saved.
            await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));

            return true;
        }
        catch (WebServiceException validation)
        {
            webServiceValidator.DisplayErrors(validation);
        }
        return false;
    }

    public async Task OnClose()
    {
        // Ends the dialog with false, meaning nothing was saved.
        await ModalInstance.CloseAsync(ModalResult.Ok(false));
    }

    private Expression<Func<string>> GetStringExpression(PropertyInfo propertyInfo)
    {
        return this.GetExpression<string>(propertyInfo);
    }

    private Expression<Func<int>> GetIntExpression(PropertyInfo propertyInfo)
    {
        return this.GetExpression<int>(propertyInfo);
    }

    private Expression<Func<int?>> GetIntNullableExpression(PropertyInfo propertyInfo)
    {
        return this.GetExpression<int?>(propertyInfo);
    }

    /// <summary>
    /// Builds a parameterless lambda, () =&gt; Model.Property, with the current model embedded as a
    /// constant. An expression built before setRequest.Model is replaced keeps pointing at the old
    /// instance.
    /// </summary>
    private Expression<Func<T>> GetExpression<T>(PropertyInfo propertyInfo)
    {
        return Expression.Lambda<Func<T>>(Expression.Property(Expression.Constant(setRequest.Model), propertyInfo), Array.Empty<ParameterExpression>());
    }

    /// <summary>
    /// Localizer scoped to TModel, used for the title, the labels and the button texts.
    /// </summary>
    [Inject]
    private IStringLocalizer<TModel> T { get; set; }
}
