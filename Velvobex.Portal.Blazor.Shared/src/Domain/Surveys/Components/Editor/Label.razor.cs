/*
 * Renders one survey question row with three columns: the question number and label, the caller's
 * ChildContent (the answer input), and an approval column. Tabbed and repeat questions get
 * horizontal rules around the row and a larger heading. Their header tracks hover and click state
 * in _hovering and _clicked; a click toggles the chevron and raises OnClick. In ApprovalMode,
 * non-tabbed questions show a details button and, when the required flags hold, warning buttons.
 * Each of these buttons opens a modal through ShowModal. Nothing renders while answer is null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Types.Surveys;
using ServiceStack;
using SkiaSharp;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class Label : SurveyEditingBase
{
    // PROPERTIES ==========================================================
    #region Cascading Parameters

    [CascadingParameter] public ISurveyComponentFactory componentFactory { get; set; }
    /// <summary>
    /// Controls the approval buttons; when false the col-md-1 column still renders, but empty.
    /// </summary>
    [CascadingParameter] public bool ApprovalMode { get; set; }
    [CascadingParameter] public CustomerModel Customer { get; set; }
    /// <summary>
    /// May be null; ShowDetails treats a null config as details being disabled.
    /// </summary>
    [CascadingParameter] public TemplateSurveyConfig SurveyConfig { get; set; }
    [CascadingParameter] public SurveyHeaderModel SurveyHeader { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public EventCallback<bool> OnClick { get; set; }
    [Parameter] public bool ShowSpinner { get; set; } // show spinner next to the label
    [Parameter] public bool AllowClick { get; set; } // indicates if label auto handles click event

    /// <summary>
    /// Toggled on each allowed header click; it only drives the chevron direction, which points up
    /// when this is true.
    /// </summary>
    private bool _clicked = false; // for tabbed questions
    /// <summary>
    /// Set on mouseover and cleared on mouseout; it underlines the header only for tabbed questions
    /// that allow clicks.
    /// </summary>
    private bool _hovering = false; // for tabbed questions

    #endregion
    // RENDER =============================================================
    #region Render methods

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // LABEL QUESTION
        if (answer != null)
        {
            // horizontal line
            if (IsTabbedOrRepeatQuestion())
            {
                // Rule above the row; a matching rule after the row frames tabbed and repeat
                // questions on both sides.
                __builder.AddMarkupContent(0, $"<hr>");
            }
            // The row div opened here holds three columns and is closed only after the approval
            // column.
            __builder.OpenElement(1, $"div");
            __builder.AddAttribute(2, "class", $"row mb-2");
            {
                // question number + label
                __builder.OpenElement(3, $"div");
                __builder.AddAttribute(4, "class", $"col");
                {
                    __builder.OpenElement(5, $"div");
                    // Tabbed and repeat headers render one heading size larger than normal
                    // questions.
                    __builder.AddAttribute(6, "class", IsTabbedOrRepeatQuestion() ? "h4" : "h5");
                    // An empty string when no colour applies; see GetColour.
                    __builder.AddAttribute(7, "style", GetColour());


                    if (IsTabbedOrRepeatQuestion())
                    {
                        __builder.OpenElement(8, $"div");
                        __builder.AddAttribute(9, "class", $"row {(AllowClick ? "text-primary" : "text-muted")}");
                        __builder.AddAttribute(10, "onmouseover", EventCallback.Factory.Create(this, OnMouseOver));
                        __builder.AddAttribute(11, "onmouseout", EventCallback.Factory.Create(this, OnMouseOut));
                        // LabelClicked returns at once unless AllowClick is set, so non-clickable
                        // headers have the handler wired but nothing happens.
                        __builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LabelClicked));
                        __builder.AddAttribute(13, "style", GetLabelStyle());
                        {
                            __builder.OpenElement(14, $"div");
                            __builder.AddAttribute(15, "class", $"col-2 text-center");
                            __builder.AddContent(16, RenderQuestionNumber());
                            __builder.CloseElement();
                            __builder.AddMarkupContent(17, @"
                        ");
                            __builder.OpenElement(18, $"div");
                            __builder.AddAttribute(19, "class", $"col-10 text-justify");
                            {
                                __builder.AddContent(20, answer.Label);

                                // Add in the question scoring label (applies only to tabbed and repeat questions when scoring is enabled)
                                if (question.ScoringEnabled && !string.IsNullOrWhiteSpace(answer.SectionScoringLabel))
                                {
                                    __builder.AddContent(21, $"- {answer.SectionScoringLabel}");
                                }
                                // The chevron is added only when clicks are allowed; for repeat
                                // questions RenderTabbedChevronIcon returns an empty fragment.
                                if (AllowClick)
                                    __builder.AddContent(22, RenderTabbedChevronIcon());
                                if (ShowSpinner)
                                    __builder.AddContent(23, RenderSpinnerIcon());
                            }
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                    }
                    // normal questions
                    else
                    {
                        // Same number-and-label layout as the tabbed branch, without hover, click,
                        // scoring label or chevron.
                        __builder.OpenElement(24, $"div");
                        __builder.AddAttribute(25, "class", $"row");
                        {
                            __builder.OpenElement(26, $"div");
                            __builder.AddAttribute(27, "class", $"col-2 text-center");
                            __builder.AddContent(28, RenderQuestionNumber());
                            __builder.CloseElement();
                            __builder.AddMarkupContent(29, @"
                        ");
                            __builder.OpenElement(30, $"div");
                            __builder.AddAttribute(31, "class", $"col-10 text-justify");
                            {
                                __builder.AddContent(32, answer.Label);
                                if (ShowSpinner)
                                    __builder.AddContent(33, RenderSpinnerIcon());
                            }

                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                    }

                }
                // Closes the heading div opened with the h4/h5 class.
                __builder.CloseElement();
            }
            // Closes the first col div; the child content and approval columns that follow are its
            // siblings within the row.
            __builder.CloseElement();
            __builder.AddMarkupContent(34, @"
        ");
            __builder.OpenElement(35, $"div");
            __builder.AddAttribute(36, "class", $"col text-right");
            {
                // The answer input supplied by the wrapping component, e.g. Chk's toggle button or
                // Date's picker.
                __builder.AddContent(37, ChildContent);
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(38, @"
        ");
            // Rendered in every mode; outside ApprovalMode it stays empty but still takes its
            // col-md-1 width.
            __builder.OpenElement(39, $"div");
            __builder.AddAttribute(40, "class", $"col-md-1");
            {
                if (ApprovalMode) // Detailed mode
                {
                    __builder.OpenElement(41, $"span");
                    __builder.AddAttribute(42, "class", $"d-flex justify-content-center");
                    {
                        // approval MODE (note MARKUP added for button)
                        // (NOTE : hiding attributes for tabbed questions as mouseover hides the button and can only be seen when expanding everything.)
                        if (!IsTabbedQuestion())
                        {
                            __builder.OpenElement(43, $"button");
                            __builder.AddAttribute(44, "type", $"button");
                            __builder.AddAttribute(45, "class", $"btn btn-outline-secondary border-transparent btn-icon mr-1");
                            // Opens the details modal starting on the Notes tab.
                            __builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => ShowQuestionDetails(AnswerDetailsDefaultTab.Notes)));
                            __builder.AddMarkupContent(47, "<i class=\"far fa-bars fa-lg\" style=\"font-size:20px;\"></i>");
                            __builder.CloseElement();

                            // Each warning button below appears on its own condition, so zero to
                            // three of them can follow the details button.
                            if (NotesRequired)
                            {
                                __builder.OpenElement(48, $"button");
                                __builder.AddAttribute(49, "type", $"button");
                                __builder.AddAttribute(50, "class", $"btn btn-outline-warning border-transparent btn-icon mr-1");
                                __builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => ShowNotesWarning()));
                                __builder.AddMarkupContent(52, "<i class=\"far fa-comment-alt-exclamation fa-lg\" style=\"font-size:20px;\"></i>");
                                __builder.CloseElement();
                            }

                            if (PictureRequired)
                            {
                                __builder.OpenElement(53, $"button");
                                __builder.AddAttribute(54, "type", $"button");
                                __builder.AddAttribute(55, "class", $"btn btn-outline-warning border-transparent btn-icon mr-1");
                                __builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => ShowPicturesWarning()));
                                __builder.AddMarkupContent(57, "<i class=\"far fa-image fa-lg\" style=\"font-size:20px;\"></i>");
                                __builder.CloseElement();
                            }

                            if (CorrectiveActionRequired)
                            {
                                __builder.OpenElement(58, $"button");
                                __builder.AddAttribute(59, "type", $"button");
                                __builder.AddAttribute(60, "class", $"btn btn-outline-warning border-transparent btn-icon mr-1");
                                __builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                                () => ShowCorrectiveActionWarning()));
                                __builder.AddMarkupContent(62, "<i class=\"far fa-wrench fa-lg\" style=\"font-size:20px;\"></i>");
                                __builder.CloseElement();
                            }
                        }
                    }
                    // Closes the span; this sits inside the ApprovalMode branch because the span
                    // is only opened there.
                    __builder.CloseElement();
                }
            }
            // Closes the col-md-1 column; the next line closes the row div.
            __builder.CloseElement();
            __builder.CloseElement();

            // horizontal line
            if (IsTabbedOrRepeatQuestion())
            {
                __builder.AddMarkupContent(63, $"<hr>");
            }
        }
    }

    /// <summary>
    /// The template checks read question.Template directly, so question must be set whenever answer
    /// is non-null and rendering reaches them.
    /// </summary>
    private bool IsTabbedQuestion()
    {
        return question.Template == SurveyQuestionTemplate.Tabbed;
    }

    private bool IsRepeatQuestion()
    {
        return question.Template == SurveyQuestionTemplate.Repeat;
    }

    private bool IsLabelQuestion()
    {
        return question.Template == SurveyQuestionTemplate.Label;
    }

    private bool IsButtonQuestion()
    {
        return question.Template == SurveyQuestionTemplate.Button;
    }

    private bool IsLinkQuestion()
    {
        return question.Template == SurveyQuestionTemplate.Link;
    }

    private bool IsTabbedOrRepeatQuestion()
    {
        return IsTabbedQuestion() || IsRepeatQuestion();
    }

    /// <summary>
    /// Details are offered only for input-style templates (not tabbed, repeat, label, link or
    /// button), and only when both the customer feature flag and SurveyConfig enable them. A null
    /// SurveyConfig gives false. Customer and its Features chain must be non-null, as they are read
    /// before SurveyConfig is checked.
    /// </summary>
    private bool ShowDetails()
    {
        if (!IsTabbedQuestion() && !IsRepeatQuestion() && !IsLabelQuestion() && !IsLinkQuestion() && !IsButtonQuestion() && Customer.Features.Survey.I.EnableAnswerDetails)
        {
            return SurveyConfig?.EnableAnswerDetails ?? false;
        }
        else return false;
    }

    /// <summary>
    /// SurveyConfig is read without a null check, which holds because ShowDetails returns true only
    /// for a non-null SurveyConfig, and otherwise &amp;&amp; stops first. At least one picture is
    /// needed, e.g. Pictures of 0 gives false.
    /// </summary>
    private bool ShowPictures()
    {
        return ShowDetails() && SurveyConfig.EnableSurveyPictures && answer.Pictures > 0;
    }

    /// <summary>
    /// Spinner alone gives cursor wait, neither flag gives default, and AllowClick gives pointer.
    /// With both flags set the string holds wait then pointer, and the later pointer declaration
    /// wins in CSS. The underline needs hover, a tabbed template and AllowClick; otherwise
    /// text-decoration is left with an empty value.
    /// </summary>
    private string GetLabelStyle()
    {
        string style = string.Empty;

        if (ShowSpinner)
            style += "cursor: wait;";
        if (!ShowSpinner && !AllowClick)
            style += "cursor: default;";
        if (AllowClick)
            style += $"cursor: pointer; text-decoration: {((_hovering && question.Template == SurveyQuestionTemplate.Tabbed && AllowClick ? "underline" : ""))}";

        return style;
    }

    /// <summary>
    /// Applies the configured colour only when the question has no ChildContent, e.g. a Colour of
    /// "red" with no child content gives "color:red;". question.Configuration must be non-null.
    /// </summary>
    private string GetColour()
    {
        string colour = string.Empty;

        if (!string.IsNullOrWhiteSpace(question.Configuration.Colour) && ChildContent == null)
        {
            colour = $"color:{question.Configuration.Colour};";
        }

        return colour;
    }

    void OnMouseOver()
    {
        _hovering = true;
    }

    void OnMouseOut()
    {
        _hovering = false;
    }

    /// <summary>
    /// Toggles _clicked before awaiting OnClick, so the re-render that follows this handler already
    /// shows the flipped chevron; OnClick always receives true, whatever the new state.
    /// </summary>
    async Task LabelClicked()
    {
        if (!AllowClick)
            return;

        _clicked = !_clicked;

        await OnClick.InvokeAsync(true);
    }

    /// <summary>
    /// Compulsory questions colour the number as info and others as dark. A compulsory question
    /// with a blank number shows a danger-coloured asterisk icon in place of the number.
    /// </summary>
    private RenderFragment RenderQuestionNumber()
    {
        return builder =>
        {
            // add asterisk to required questions
            builder.OpenElement(0, "span");

            // set colour
            builder.AddAttribute(1, "class", $"text-{(question.Compulsory ? "info" : "dark")}");

            // add star for compulsory questions
            if (question.Compulsory && string.IsNullOrWhiteSpace(answer.QuestionNumber))
                builder.AddContent(2, GetIconFragment("asterisk", "danger"));
            // else render the question number
            else builder.AddContent(2, GetQuestionNumber(answer.QuestionNumber));

            builder.CloseElement();
        };
    }

    /// <summary>
    /// Blank or whitespace numbers give six spaces; otherwise answer.QuestionNumber is returned,
    /// the same value RenderQuestionNumber passes in.
    /// </summary>
    private string GetQuestionNumber(string questionNumber)
    {
        return string.IsNullOrWhiteSpace(questionNumber) ? new string(' ', 6) : answer.QuestionNumber;
    }

    /// <summary>
    /// Builds an icon class such as "far fa-asterisk text-danger" from the given names.
    /// </summary>
    private RenderFragment GetIconFragment(string icon, string colour)
    {
        return builder =>
        {
            builder.OpenElement(0, "i");
            builder.AddAttribute(1, "class", $"far fa-{icon} text-{colour}");
            builder.CloseElement();
        };
    }

    /// <summary>
    /// Non-tabbed templates get an empty fragment, so callers can add the result without checking
    /// the template.
    /// </summary>
    private RenderFragment RenderTabbedChevronIcon()
    {
        if (question.Template == SurveyQuestionTemplate.Tabbed)
        {
            return builder =>
            {
                builder.OpenElement(0, $"i");
                builder.AddAttribute(1, "class", $"fas fa-chevron-{(_clicked ? "up" : "down")} ml-1 mt-1");
                builder.CloseElement();
            };
        }
        else return builder => { };
    }

    /// <summary>
    /// Spinning circle icon, added to both header variants when ShowSpinner is set.
    /// </summary>
    private RenderFragment RenderSpinnerIcon()
    {
        return builder =>
        {
            builder.OpenElement(0, $"i");
            builder.AddAttribute(1, "class", $"fas fa-circle-notch fa-spin ml-1 mt-1 text-primary");
            builder.CloseElement();
        };
    }


    #endregion
    // MODALS ==========================================================
    #region Modals

    private async void ShowApproverNotes()
    {
        // Only the answer is passed to the approval notes modal.
        var formData = new { answer };

        await this.ShowModal<ApprovalNotesModal>(formData, false);

        StateHasChanged();
    }

    private async void ShowQuestionDetails(AnswerDetailsDefaultTab defaultTab)
    {
        // Passes every value the details modal receives as named properties of one anonymous
        // object, including the tab to open on.
        var formData = new { SurveyHeader, answer, question, defaultTab, componentFactory, Customer, SurveyConfig };
        await this.ShowModal<SurveyAnswerDetailsModal>(formData, false);
        // Re-renders after the awaited modal call returns, so any change made to the answer shows
        // in this row.
        StateHasChanged();
    }

    /// <summary>
    /// Opens a ConfirmModal with its buttons hidden, showing only the given title and message;
    /// nothing re-renders afterwards.
    /// </summary>
    public async void ShowWarningModal(string title, string message)
    {
        await this.ShowModal<ConfirmModal>(new { hideButtons = true, title = title, message = message });
    }

    public void ShowNotesWarning()
    {
        ShowWarningModal("Warning", "Notes are required for this question");
    }

    public void ShowPicturesWarning()
    {
        ShowWarningModal("Warning", "At least one picture is required for this question");
    }

    public void ShowCorrectiveActionWarning()
    {
        ShowWarningModal("Warning", "At least one corrective action is required for this question");
    }
    #endregion
}
