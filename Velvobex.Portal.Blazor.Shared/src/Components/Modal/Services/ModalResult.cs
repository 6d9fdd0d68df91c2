using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ServiceStack;
using Microsoft.Extensions.DependencyInjection;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal.Services
{
    /// <summary>
    /// Result of a modal.
    /// </summary>
    public class ModalResult
    {
        /// <summary>
        /// The Data contained in a Modal Result.
        /// </summary>
        public object Data { get; }
        /// <summary>
        /// Data Type from a Modal Result.
        /// </summary>
        public Type DataType { get; }
        /// <summary>
        /// True if the Modal was cancelled.
        /// </summary>
        public bool Cancelled { get; }
        /// <summary>
        /// Protected, so results come only from Ok or Cancel and Cancelled always matches how the
        /// result was built.
        /// </summary>
        protected ModalResult(object data, Type resultType, bool cancelled)
        {
            Data = data;
            DataType = resultType;
            Cancelled = cancelled;
        }

        /// <summary>
        /// Creates an ModalResult with data.
        /// </summary>
        /// <typeparam name="T">Type of result.</typeparam>
        /// <param name="result">Data for result.</param>
        /// <returns></returns>
        public static ModalResult Ok<T>(T result)
        {
            // DataType is null on this path, so callers must not rely on DataType unless they used
            // the two-argument overload.
            return Ok(result, null);
        }

        /// <summary>
        /// Creates an ModalResult from the type of a IComponent with data.
        /// </summary>
        /// <typeparam name="T">Type of result.</typeparam>
        /// <param name="result">Data for result.</param>
        /// <returns></returns>
        public static ModalResult Ok<T>(T result, Type modalType)
        {
            return new ModalResult(result, modalType, false);
        }

        /// <summary>
        /// Creates a cancelled ModalResult.
        /// </summary>
        public static ModalResult Cancel()
        {
            // Data is null and DataType is object, so the Cancelled check must come before any use
            // of Data.
            return new ModalResult(null, typeof(object), true);
        }
    }
}
