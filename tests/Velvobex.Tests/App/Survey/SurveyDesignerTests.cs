/*
 * Signs in, renders the survey designer for one template and edits its questions by clicks, field
 * changes, drag and drop and form submits, calling Settle after each step so renders finish before
 * the next lookup. Question finds a question by its text, Set selects one and edits a field in its
 * panel, Save submits, and Listed reads each question's number and label with whitespace
 * collapsed. Results are checked in the markup and, for a refused save, against the templates read
 * from the server.
 */
using Bunit;
using Velvobex.Portal.Blazor.Pages.Survey;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;

namespace Velvobex.Tests.App.Survey;

/// <summary>The survey designer (/Survey/Designer/{id}) against the stand-in server.</summary>
public class SurveyDesignerTests : AppContext
{
    private const string PlantRoom = "16a00000-0000-4000-8000-000000000302";

    /// <summary>
    /// Each call signs in and renders a new page, so a second call shows what the server stored.
    /// </summary>
    private async Task<IRenderedComponent<SurveyDesigner>> Designer()
    {
        await SignIn("admin@velvobex.test", "admin");
        var page = Render<SurveyDesigner>(p => p.Add(d => d.Id, PlantRoom));
        page.WaitForAssertion(() => Assert.Contains("Inspector name", page.Markup));
        page.Settle();
        return page;
    }

    /// <summary>
    /// Matches the first question whose text contains the given text, among elements whose id
    /// starts with question_.
    /// </summary>
    private static AngleSharp.Dom.IElement Question(IRenderedComponent<SurveyDesigner> page, string text) =>
        page.FindAll(".survey-questions [id^=question_]").First(q => q.TextContent.Contains(text));

    /// <summary>Selects the question and types the value into its panel's field with that placeholder.</summary>
    private static void Set(IRenderedComponent<SurveyDesigner> page, string question, string placeholder, string value)
    {
        Question(page, question).Click();
        page.Settle();
        // The placeholder goes into the selector unquoted, so it must be a single word such as
        // Label.
        page.Find($"input[placeholder={placeholder}]").Change(value);
        page.Settle();
    }

    private static void Save(IRenderedComponent<SurveyDesigner> page)
    {
        page.Find("form").Submit();
        page.Settle();
    }

    [Fact]
    public async Task Added_reordered_and_labelled_questions_are_there_after_reloading()
    {
        var page = await Designer();

        page.FindAll(".survey-templates a").First(a => a.TextContent.Trim() == "Text Area").Click();
        page.FindAll(".survey-templates a").First(a => a.TextContent.Trim() == "Yes/No").Click();
        Set(page, "Yes/No 1", "Label", "Lights working");
        Set(page, "Text Area 1", "Label", "Findings");
        // Dropping Lights working on Inspector name moves it to first place, as the next wait
        // checks.
        Question(page, "Lights working").DragStart(new() { DataTransfer = new() });
        Question(page, "Inspector name").Drop();
        page.WaitForAssertion(() => Assert.Contains("1. Lights working", page.Find(".survey-questions [id^=question_]").TextContent));
        Save(page);
        // The save button greys out once the changes are stored.
        page.WaitForAssertion(() => Assert.Contains("disabled", page.Find("button[type=submit]").ClassName));

        var reloaded = await Designer();
        // The added Yes/No leads after the drag, the Text Area stays last as 7, and the five
        // existing questions move down one place.
        Assert.Equal(new[] { "1. Lights working", "2. Inspector name", "3. Water temperature", "4. Valves operate freely", "5. Remarks", "6. Last serviced", "7. Findings" },
            Listed(reloaded));
    }

    /// <summary>The questions' numbers and labels as the designer lists them.</summary>
    private static string[] Listed(IRenderedComponent<SurveyDesigner> page) =>
        page.FindAll(".survey-questions [id^=question_] .nav-link").Select(q => string.Join(" ", q.TextContent.Split(default(char[]), StringSplitOptions.RemoveEmptyEntries))).ToArray();

    [Fact]
    public async Task A_question_taken_out_of_the_numbering_shows_its_own_number_and_the_next_closes_the_gap()
    {
        var page = await Designer();

        Set(page, "Remarks", "Auto", "R.");
        // The last group with the Disable Number switch is taken, and its switch label is clicked.
        page.FindAll(".form-group").Last(g => g.TextContent.Contains("Disable Number:")).QuerySelector(".bootstrap-switch-label")!.Click();
        page.Settle();

        // The template lists five questions, so [3..] holds Remarks and Last serviced: before the
        // switch they read 4. and 5., after it Remarks shows R. and Last serviced takes 4.
        Assert.Equal(new[] { "R. Remarks", "4. Last serviced" }, Listed(page)[3..]);
    }

    [Fact]
    public async Task A_duplicate_question_name_is_refused()
    {
        var page = await Designer();

        // Gives Remarks the name Inspector, which the save must refuse as a duplicate.
        Set(page, "Remarks", "Name", "Inspector");
        Save(page);

        page.WaitForAssertion(() => Assert.Contains("All questions must have unique names.", page.Markup));
        // The server still lists a question named Remarks, so the refused save stored nothing.
        Assert.Contains("Remarks", (await Client.GetAsync(new GetSurveyQuestionTemplates { SurveyTemplateId = PlantRoom })).Select(q => q.Name));
    }
}
