/*
 * Attributes naming a model type for a modal; the plural form can also carry a URL, which is null
 * when none is given.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Attributes;

public class ModelsModalAttribute : Attribute {
    public ModelsModalAttribute(Type modelType, string url = null) {
        ModelType = modelType;
        Url = url;
    }

    public Type ModelType { get; set; }
    public string Url { get; set; }
}

public class ModelModalAttribute : Attribute {
    public ModelModalAttribute(Type modelType) {
        ModelType = modelType;
    }

    public Type ModelType { get; set; }
}
