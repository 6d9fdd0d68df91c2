/*
 * Renders a collapsible card in which an admin edits the value-changed expression of the survey
 * question cascaded from a parent. Clicking the header flips a collapse flag, and the re-render
 * that follows updates the header icon and the body's collapse class. Text area edits go straight
 * into the question's configuration object.
 */
using System.Net.Http;
using System.Security.Claims;
using System;
using System.Linq.Expressions;
using Humanizer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.Forms;
using ServiceStack.Blazor;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.Blazor.Shared;
using Velvobex.Portal.Blazor.Shared.Services;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Extensions;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates;
public class QuestionEvents
	: VelvobexComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The panel renders nothing unless an authentication state is present and the user passes
		// IsVelvobexAdmin. A null state therefore yields an empty component rather than an
		// exception.
		if (AuthenticationState != null && AuthenticationState.User.IsVelvobexAdmin())
		{
			// Sequence numbers are fixed literals so the renderer's diff can match nodes across
			// renders; keep them unique and in source order when the markup changes.
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "card");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "card-header bg-transparent header-elements-inline");
			builder.OpenElement(4, "a");
			// Creating the callback with this as receiver makes Blazor re-render the component
			// after the lambda runs, which refreshes the icon and body class.
			builder.AddAttribute<MouseEventArgs>(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
				() =>
				{
					_collapsed = !_collapsed;
				}));
			builder.OpenElement(6, "h6");
			builder.AddAttribute(7, "class", "card-title font-weight-semibold");
			builder.AddMarkupContent(8, "<i class=\"fas fa-bolt mr-1\"></i>\r\n\t\t\t\t\t");
			builder.AddContent(9, T["EventsLabel|Events"].Value);
			builder.AddMarkupContent(10, "\r\n\t\t\t\t\t");
			builder.OpenElement(11, "i");
			builder.AddAttribute(12, "class", "fas fa-" + (_collapsed ? "plus" : "minus") + " float-right");
			builder.AddAttribute(13, "style", "margin-top: 6px;margin-bottom: 0;margin-right: 16px;");
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(14, "\r\n\r\n\t\t");
			builder.OpenElement(15, "div");
			// When collapsed, the class is "card-body collapse"; when expanded, it is "card-body "
			// with a trailing space.
			builder.AddAttribute(16, "class", "card-body " + (_collapsed ? "collapse" : ""));
			builder.OpenElement(17, "div");
			builder.AddAttribute(18, "class", "form-group");
			builder.OpenElement(19, "label");
			builder.AddContent(20, T["ValueChangedLabel|Value Changed:"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(21, "\r\n\t\t\t\t");
			builder.OpenComponent<InputTextArea>(22);
			builder.AddAttribute(23, "class", "form-control");
			builder.AddAttribute(24, "style", "height:500px;font-family: monospace;");
			builder.AddAttribute(25, "placeholder", T["ValueChangedPlaceholder|Value Changed"].Value);
			// Value, ValueChanged and ValueExpression form a two-way binding: each edit assigns
			// the new text to ValueChangedExpression. Question and its Configuration must be
			// non-null here, or rendering throws.
			builder.AddAttribute(26, "Value", Question.Configuration.ValueChangedExpression);
			builder.AddAttribute(27, "ValueChanged", EventCallback.Factory.Create<string>(this,
				RuntimeHelpers.CreateInferredEventCallback(this, value => Question.Configuration.ValueChangedExpression = value, Question.Configuration.ValueChangedExpression)));
			builder.AddAttribute(28, "ValueExpression", (Expression<Func<string>>)(() => Question.Configuration.ValueChangedExpression));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
	}

	[Inject]
	protected IStringLocalizer<QuestionEvents> T { get; set; } = default!;
	[CascadingParameter]
	public SurveyQuestionModel Question { get; set; } = default!;
	
	/// <summary>
	/// Being static, this flag is shared by every instance of the component, so toggling one panel
	/// changes what all of them show on their next render. It starts true, so panels first appear
	/// collapsed.
	/// </summary>
	private static bool _collapsed = true;
	
	/// <summary>
	/// Reads through Question on each access, so it follows the currently cascaded question and
	/// throws if Question is null.
	/// </summary>
	public SurveyQuestionConfiguration Configuration
		=> Question.Configuration;
}
