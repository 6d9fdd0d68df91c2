/*
 * Renders a step wizard with up to eight steps: a numbered header strip, the body of the step
 * whose number equals Progress, a footer area, and Previous, Next and Submit buttons. A step
 * exists when its RenderFragment is supplied. Building the header strip sets TotalSteps, which the
 * buttons then use to choose between Next and Submit. The wizard never changes Progress itself;
 * the parent handles GoToPreviousStep, GoToNextStep and Submit and passes the new Progress back
 * in. Button labels come from the injected localizer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;


namespace Velvobex.Portal.Blazor.Shared.Components.Displays
{
    public partial class Wizard : ComponentBase
    {
        /// <summary>
        /// Prefix placed before the number of the step equal to Progress, and of no other step.
        /// </summary>
        private const string CurrentStepMarkup = "<span class=\"current-info audible\">current step: </span>";

        /// <summary>
        /// The 1-based step to show. A value matching no supplied step shows no body, and a value
        /// above every supplied step marks them all done.
        /// </summary>
        [Parameter]
        public int Progress { get; set; } = 1;
        /// <summary>
        /// Only changes the Previous button's look; at Progress 1 the button gets the disabled look
        /// whatever this is.
        /// </summary>
        [Parameter]
        public bool PreviousButtonDisabled { get; set; } = false;
        /// <summary>
        /// Applies the disabled look to both Next and Submit.
        /// </summary>
        [Parameter]
        public bool NextButtonDisabled { get; set; } = false;

        [Parameter]
        public RenderFragment Step1 { get; set; }

        [Parameter]
        public string Step1Title { get; set; }

        [Parameter]
        public RenderFragment Step2 { get; set; }

        [Parameter]
        public string Step2Title { get; set; }

        [Parameter]
        public RenderFragment Step3 { get; set; }

        [Parameter]
        public string Step3Title { get; set; }

        [Parameter]
        public RenderFragment Step4 { get; set; }

        [Parameter]
        public string Step4Title { get; set; }

        /// <summary>
        /// Rendered after Step4's title inside that step's header link, when supplied.
        /// </summary>
        [Parameter]
        public RenderFragment Step4Badge { get; set; }

        [Parameter]
        public RenderFragment Step5 { get; set; }

        [Parameter]
        public string Step5Title { get; set; }

        /// <summary>
        /// Steps 6 to 8 have no title parameter; their headers show a fixed label written in the
        /// markup.
        /// </summary>
        [Parameter]
        public RenderFragment Step6 { get; set; }

        [Parameter]
        public RenderFragment Step7 { get; set; }

        [Parameter]
        public RenderFragment Step8 { get; set; }

        [Parameter]
        public RenderFragment Header { get; set; }
        [Parameter]
        public RenderFragment Footer { get; set; }

        [Parameter]
        public EventCallback GoToPreviousStep { get; set; }

        [Parameter]
        public EventCallback GoToNextStep { get; set; }

        [Parameter]
        public EventCallback Submit { get; set; }
        [Parameter]
        public RenderFragment SubmitContent { get; set; }
        /// <summary>
        /// Each key holds a name and a default text separated by a bar; the string cast takes the
        /// value of the returned LocalizedString.
        /// </summary>
        [Inject]
        IStringLocalizer<Wizard> T { get; set; }

        /// <summary>
        /// Set to 1 at the start of each render, then raised for each of Step2 to Step8 supplied. The
        /// Next/Submit toggle below reads it later in the same render.
        /// </summary>
        public int TotalSteps { get; set; }

        /// <summary>
        /// Example: with Progress 3, step 3 gives "current " and step 2 gives " done"; steps after
        /// the current one get only the separating space.
        /// </summary>
        private string StepState(int step)
            => $"{(Progress == step ? "current" : "")} {(Progress > step ? "done" : "")}";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Step 1 always counts, even when Step1 is null, so a wizard with no steps still has
            // TotalSteps 1 and shows Submit at Progress 1.
            TotalSteps = 1;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "steps-basic wizard clearfix");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "steps clearfix");
            builder.OpenElement(4, "ul");
            builder.AddAttribute(5, "role", "tablist");

            builder.OpenElement(6, "li");
            builder.AddAttribute(7, "role", "tab");
            // "last" is added when Step2 is missing, so the header of a one-step wizard is both
            // first and last.
            builder.AddAttribute(8, "class", $"first {(Step2 == null ? "last" : "")} {StepState(1)}");
            builder.OpenElement(9, "a");
            if (Progress == 1)
                builder.AddMarkupContent(10, CurrentStepMarkup);
            builder.AddMarkupContent(11, "<span class=\"number\">1</span> ");
            builder.AddContent(12, Step1Title);
            builder.CloseElement();
            builder.CloseElement();

            // A step counts whenever its fragment is non-null, even after a gap. With Step1 and
            // Step3 supplied, TotalSteps ends at 3. Each header checks only the next step for
            // "last", so both the Step1 and Step3 headers get it.
            if (Step2 != null)
            {
                builder.OpenElement(13, "li");
                builder.AddAttribute(14, "role", "tab");
                builder.AddAttribute(15, "class", $"{(Step3 == null ? "last" : "")} {StepState(2)}");
                builder.OpenElement(16, "a");
                if (Progress == 2)
                    builder.AddMarkupContent(17, CurrentStepMarkup);
                builder.AddMarkupContent(18, "<span class=\"number\">2</span> ");
                builder.AddContent(19, Step2Title);
                builder.CloseElement();
                builder.CloseElement();
                TotalSteps = 2;
            }

            if (Step3 != null)
            {
                builder.OpenElement(20, "li");
                builder.AddAttribute(21, "role", "tab");
                builder.AddAttribute(22, "class", $"{(Step4 == null ? "last" : "")} {StepState(3)}");
                builder.OpenElement(23, "a");
                if (Progress == 3)
                    builder.AddMarkupContent(24, CurrentStepMarkup);
                builder.AddMarkupContent(25, "<span class=\"number\">3</span> ");
                builder.AddContent(26, Step3Title);
                builder.CloseElement();
                builder.CloseElement();
                TotalSteps = 3;
            }

            if (Step4 != null)
            {
                builder.OpenElement(27, "li");
                builder.AddAttribute(28, "role", "tab");
                builder.AddAttribute(29, "class", $"{(Step5 == null ? "last" : "")} {StepState(4)}");
                builder.OpenElement(30, "a");
                if (Progress == 4)
                    builder.AddMarkupContent(31, CurrentStepMarkup);
                builder.AddMarkupContent(32, "<span class=\"number\">4</span>\r\n                        ");
                builder.AddContent(33, Step4Title);
                if (Step4Badge != null)
                    builder.AddContent(34, Step4Badge);
                builder.CloseElement();
                builder.CloseElement();
                TotalSteps = 4;
            }

            if (Step5 != null)
            {
                builder.OpenElement(35, "li");
                builder.AddAttribute(36, "role", "tab");
                builder.AddAttribute(37, "class", $"{(Step6 == null ? "last" : "")} {StepState(5)}");
                builder.OpenElement(38, "a");
                if (Progress == 5)
                    builder.AddMarkupContent(39, CurrentStepMarkup);
                builder.AddMarkupContent(40, "<span class=\"number\">5</span> ");
                builder.AddContent(41, Step5Title);
                builder.CloseElement();
                builder.CloseElement();
                TotalSteps = 5;
            }

            if (Step6 != null)
            {
                builder.OpenElement(42, "li");
                builder.AddAttribute(43, "role", "tab");
                builder.AddAttribute(44, "class", $"{(Step7 == null ? "last" : "")} {StepState(6)}");
                builder.OpenElement(45, "a");
                if (Progress == 6)
                    builder.AddMarkupContent(46, CurrentStepMarkup);
                builder.AddMarkupContent(47, "<span class=\"number\">6</span> Personal data\r\n                    ");
                builder.CloseElement();
                builder.CloseElement();
                TotalSteps = 6;
            }

            if (Step7 != null)
            {
                builder.OpenElement(48, "li");
                builder.AddAttribute(49, "role", "tab");
                builder.AddAttribute(50, "class", $"{(Step8 == null ? "last" : "")} {StepState(7)}");
                builder.OpenElement(51, "a");
                if (Progress == 7)
                    builder.AddMarkupContent(52, CurrentStepMarkup);
                builder.AddMarkupContent(53, "<span class=\"number\">7</span> Personal data\r\n                    ");
                builder.CloseElement();
                builder.CloseElement();
                TotalSteps = 7;
            }

            if (Step8 != null)
            {
                builder.OpenElement(54, "li");
                builder.AddAttribute(55, "role", "tab");
                builder.AddAttribute(56, "class", $"last {StepState(8)}");
                builder.OpenElement(57, "a");
                if (Progress == 8)
                    builder.AddMarkupContent(58, CurrentStepMarkup);
                builder.AddMarkupContent(59, "<span class=\"number\">8</span> Personal data\r\n                    ");
                builder.CloseElement();
                builder.CloseElement();
                TotalSteps = 8;
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(60, "\r\n    ");

            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "content clearfix");
            // Header sits above whichever step body is current.
            if (Header != null)
                builder.AddContent(63, Header);
            // At most one body renders, the one equal to Progress; each has its own sequence
            // number, so changing steps replaces the node instead of reusing it.
            if (Step1 != null && Progress == 1)
                builder.AddContent(64, Step1);
            if (Step2 != null && Progress == 2)
                builder.AddContent(65, Step2);
            if (Step3 != null && Progress == 3)
                builder.AddContent(66, Step3);
            if (Step4 != null && Progress == 4)
                builder.AddContent(67, Step4);
            if (Step5 != null && Progress == 5)
                builder.AddContent(68, Step5);
            if (Step6 != null && Progress == 6)
                builder.AddContent(69, Step6);
            if (Step7 != null && Progress == 7)
                builder.AddContent(70, Step7);
            if (Step8 != null && Progress == 8)
                builder.AddContent(71, Step8);
            builder.CloseElement();
            builder.AddMarkupContent(72, "\r\n    ");

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "navbar navbar-expand actions clearfix pb-1");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "navbar-collapse collapse");
            if (Footer != null)
                builder.AddContent(77, Footer);
            builder.CloseElement();
            builder.AddMarkupContent(78, "\r\n  \r\n        ");

            builder.OpenElement(79, "ul");
            builder.AddAttribute(80, "role", "menu");
            builder.AddAttribute(81, "aria-label", "Pagination");

            builder.OpenElement(82, "li");
            // At step 1 the list item is marked disabled and the link muted, regardless of
            // PreviousButtonDisabled.
            builder.AddAttribute(83, "class", Progress == 1 ? "disabled" : "");
            builder.OpenElement(84, "a");
            builder.AddAttribute(85, "class", "btn " + (Progress == 1 || PreviousButtonDisabled ? "btn-light disabled text-muted" : "btn-primary text-white"));
            builder.AddAttribute(86, "role", "menuitem");
            // The parent's callback is attached unchanged; moving between steps depends on the
            // parent updating Progress.
            builder.AddAttribute(87, "onclick", GoToPreviousStep);
            builder.AddMarkupContent(88, "<i class=\"far fa-arrow-left mr-2\"></i> ");
            builder.AddContent(89, (string)T["WizardPreviousButton|Previous"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(90, "\r\n            ");

            builder.OpenElement(91, "li");
            builder.AddAttribute(92, "class", NextButtonDisabled ? "disabled" : "");
            // Next and Submit swap on Progress == TotalSteps: with three supplied steps, Progress
            // 3 hides Next and shows Submit, while Progress 2 does the reverse.
            builder.AddAttribute(93, "style", Progress == TotalSteps ? "display: none;" : "");
            builder.OpenElement(94, "a");
            builder.AddAttribute(95, "class", "btn " + (NextButtonDisabled ? "btn-light disabled text-muted" : "btn-primary text-white") + " ");
            builder.AddAttribute(96, "role", "menuitem");
            builder.AddAttribute(97, "onclick", GoToNextStep);
            builder.AddContent(98, (string)T["WizardNextButton|Next"]);
            builder.AddMarkupContent(99, " <i class=\"far fa-arrow-right ml-2\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(100, "\r\n            ");

            builder.OpenElement(101, "li");
            builder.AddAttribute(102, "class", NextButtonDisabled ? "disabled" : "");
            builder.AddAttribute(103, "style", Progress == TotalSteps ? "" : "display: none");
            builder.OpenElement(104, "a");
            // Submit's disabled look follows NextButtonDisabled; there is no separate flag for it.
            builder.AddAttribute(105, "class", "btn " + (NextButtonDisabled ? "btn-light disabled text-muted" : "btn-success text-white") + " text-white");
            builder.AddAttribute(106, "role", "menuitem");
            builder.AddAttribute(107, "onclick", Submit);
            // Without SubmitContent the Submit button renders with no label.
            if (SubmitContent != null)
                builder.AddContent(108, SubmitContent);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
