/*
 * Class marker naming a form's model, get-request and set-request types. The model needs a
 * parameterless constructor, and the set request must implement IAutoFormSetRequest of that model.
 */
using Velvobex.Portal.ServiceModel.Interfaces;
using System;

namespace Velvobex.Portal.ServiceModel.Attributes;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class AutoFormAttribute<TModel, TGetRequest, TSetRequest> : Attribute
    where TModel : class, new()
    where TGetRequest : IAutoFormGetRequest
    where TSetRequest : IAutoFormSetRequest<TModel> {
}
