/*
 * Backs the editor for one survey question's options in the designer. It adds, removes and
 * reorders entries in the question's configuration lists: options, relations, filters, child
 * questions and linked relations. It also writes table, column and question picks into that
 * configuration. The question and the designer arrive as cascading parameters, and the database
 * schema is fetched whenever parameters are set so the pickers have tables and columns. Each edit
 * ends by setting the question's HasChanges flag and calling Designer.Refresh.
 */
using System;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Domain.Database.Queries;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.Blazor.Shared.Components.Modals;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates;

public partial class QuestionOptions
{
	[Inject] protected IStringLocalizer<QuestionBehaviour> T { get; set; }

	[CascadingParameter] public SurveyDesigner Designer { get; set; }

	[CascadingParameter] public SurveyQuestionModel Question { get; set; }

	/// <summary>
	/// Reads through Question on every access, so handlers always write into the configuration of
	/// whichever question is currently cascaded.
	/// </summary>
	public SurveyQuestionConfiguration Configuration { get { return Question.Configuration;  } }

	private SchemaModel _schema;

	/// <summary>
	/// These names are what OnSelectButtonAction stores into an option's Value.
	/// </summary>
	private string[] _buttonActions = new[] { "Default", "Default and Create New", "Complete", "Complete and Create New", "Complete Ignore Errors", "Complete Ignore Errors and Create New", "Delete", "Delete and Create New", "Back and Create New" };

	/// <summary>
	/// These strings are what OnComparisonSelected stores into a filter's Comparison.
	/// </summary>
	private string[] _filterComparisons = new[] { "=", "<>", "<", ">", "contains", "empty", "not empty" };

	/// <summary>
	/// Being static, this flag is shared by every QuestionOptions instance rather than held per
	/// component.
	/// </summary>
	private static bool _collapsed = true;

	protected override async Task OnParametersSetAsync()
	{
		// The schema is fetched again on each parameter set, so a newly cascaded question gets a
		// fresh schema before rendering.
		_schema = await Client.GetAsync(new GetSchema());

		await base.OnParametersSetAsync();
	}

	public void AddOption()
	{
		if (Question.Configuration.Options == null)
		{
			Question.Configuration.Options = new List<QuestionOption>();
		}

		// With no options yet, DefaultIfEmpty keeps Max from throwing on an empty sequence, so the
		// first entry becomes "Option 1" with value "1".
		var options = Question.Configuration.Options;

		// Numbering is the highest numeric value plus one, so with values 1,2,3 the new one is
		// "Option 4" with value "4". Non-numeric values count as 0, so the new value is never
		// one of the existing numeric values.
		var max = options.Select(o => int.TryParse(o.Value, out var v) ? v : 0).DefaultIfEmpty(0).Max() + 1;

		options.Add(new QuestionOption { Text = $"Option {max}", Value = max.ToString() });

		MarkHasChanges();
	}

	public void AddRelation()
	{
		if (Question.Configuration.Relations == null)
		{
			Question.Configuration.Relations = new List<QuestionRelation>();
		}

		var relations = Question.Configuration.Relations;

		// The relation starts empty; OnChildColumnSelected and OnParentQuestionSelected fill its
		// fields afterwards.
		relations.Add(new QuestionRelation { });

		MarkHasChanges();
	}

	public void AddFilter()
	{
		if (Question.Configuration.Filter == null)
		{
			Question.Configuration.Filter = new List<QuestionFilter>();
		}

		var filters = Question.Configuration.Filter;

		// The filter starts empty; OnFilterColumnSelected and OnComparisonSelected fill its column
		// and comparison.
		filters.Add(new QuestionFilter { });

		MarkHasChanges();
	}

	public void AddChildQuestion()
	{
		if (Question.Configuration.ChildQuestions == null)
		{
			Question.Configuration.ChildQuestions = new List<QuestionChildQuestion>();
		}

		var childQuestions = Question.Configuration.ChildQuestions;

		// The entry starts empty; OnColumnSelected and OnChildQuestionSelected fill its column and
		// question name.
		childQuestions.Add(new QuestionChildQuestion { });

		MarkHasChanges();
	}

	public void AddLinkedRelation()
	{
		if (Question.Configuration.LinkedRelations == null)
		{
			Question.Configuration.LinkedRelations = new List<QuestionLinkedRelation>();
		}

		var linkedRelations = Question.Configuration.LinkedRelations;

		// The entry starts empty; the four OnLinked handlers fill its link table, link column,
		// filter column and filter question.
		linkedRelations.Add(new QuestionLinkedRelation { });

		MarkHasChanges();
	}

	/// <summary>
	/// Unlike the Add methods, the Remove methods don't create a missing list, so the list must
	/// already be non-null. They also set HasChanges and refresh the designer inline rather than
	/// calling MarkHasChanges.
	/// </summary>
	public void RemoveChildQuestion(QuestionChildQuestion childQuestion)
	{
		Question.Configuration.ChildQuestions.Remove(childQuestion);

		Question.HasChanges = true;

		Designer.Refresh();
	}

	public void RemoveOption(QuestionOption option)
	{
		Question.Configuration.Options.Remove(option);

		Question.HasChanges = true;

		Designer.Refresh();
	}

	public void RemoveRelation(QuestionRelation relation)
	{
		Question.Configuration.Relations.Remove(relation);

		Question.HasChanges = true;

		Designer.Refresh();
	}

	public void RemoveFilter(QuestionFilter filter)
	{
		Question.Configuration.Filter.Remove(filter);

		Question.HasChanges = true;

		Designer.Refresh();
	}

	public void RemoveLinkedRelation(QuestionLinkedRelation relation)
	{
		Question.Configuration.LinkedRelations.Remove(relation);

		Question.HasChanges = true;

		Designer.Refresh();
	}

	/// <summary>
	/// The order argument is an offset from the option's current index, and i + order must stay
	/// within 0 and the shortened list's Count.
	/// </summary>
	public void MoveOption(QuestionOption option, int order)
	{
		var i = Question.Configuration.Options.IndexOf(option);

		Question.Configuration.Options.Remove(option);

		// For [A,B,C], moving B by +1 gives i=1, leaves [A,C] after removal, and 1+1 equals Count
		// 2, so B is appended: [A,C,B]. Moving B by -1 inserts it at 0: [B,A,C].
		if (i + order == Question.Configuration.Options.Count)
		{
			Question.Configuration.Options.Add(option);
		}
		else
		{
			Question.Configuration.Options.Insert(i + order, option);
		}

		Question.HasChanges = true;

		Designer.Refresh();
	}

	private void OnSelectButtonAction(QuestionOption option, string action)
	{
		// For button-style options, the chosen action name replaces the option's Value.
		option.Value = action;

		MarkHasChanges();
	}

	private void OnTableSelected(SchemaTableModel table)
	{
		Configuration.TableName = table.TableName;

		MarkHasChanges();
	}

	private void OnSortOrderSelected(SchemaColumnModel column)
	{
		Configuration.SortColumn = column.ColumnName;

		MarkHasChanges();
	}

	private void OnChildColumnSelected(QuestionRelation relation, SchemaColumnModel column)
	{
		relation.ChildColumn = column.ColumnName;

		MarkHasChanges();
	}

	private void OnColumnSelected(QuestionChildQuestion childQuestion, SchemaColumnModel column)
	{
		childQuestion.Column = column.ColumnName;

		MarkHasChanges();
	}

	private void OnParentQuestionSelected(QuestionRelation relation, SurveyQuestionModel parentQuestion)
	{
		relation.ParentQuestion = parentQuestion.Name;

		MarkHasChanges();
	}

	private void OnChildQuestionSelected(QuestionChildQuestion childQuestion, SurveyQuestionModel question)
	{
		childQuestion.Question = question.Name;

		MarkHasChanges();
	}

	private void OnColumnsSelected(List<SchemaColumnModel> columns)
	{
		// Selection order is reversed before storing, so picks [Name, Email] are saved as [Email,
		// Name].
		Configuration.DisplayColumn = columns.Select(c => c.ColumnName).Reverse().ToList();

		MarkHasChanges();
	}

	private void OnFilterColumnSelected(QuestionFilter filter, SchemaColumnModel column)
	{
		filter.Column = column.ColumnName;

		MarkHasChanges();
	}

	private void OnComparisonSelected(QuestionFilter filter, string comparison)
	{
		filter.Comparison = comparison;

		MarkHasChanges();
	}

	private void OnLinkedTableSelected(QuestionLinkedRelation relation, string table)
	{
		relation.LinkTable = table;

		MarkHasChanges();
	}

	private void OnLinkedColumnSelected(QuestionLinkedRelation relation, string column)
	{
		relation.LinkColumn = column;

		MarkHasChanges();
	}

	private void OnLinkedFilterColumnSelected(QuestionLinkedRelation relation, string column)
	{
		relation.FilterColumn = column;

		MarkHasChanges();
	}

	private void OnLinkedRelationQuestionSelected(QuestionLinkedRelation relation, string question)
	{
		relation.FilterQuestion = question;

		MarkHasChanges();
	}

	private async Task PickIcon(QuestionOption option)
	{
		var modal = await ShowModal<IconSelectorModal>(new
		{
			Source = IconSource.FontAwesome
		});

		// A dismissed modal or a result that isn't an IconModel leaves the option unchanged.
		if(modal?.Data is IconModel icon)
		{
			// The icon's unicode attribute is stored as the option's Text.
			option.Text = icon.Attributes.Unicode;

			MarkHasChanges();

			StateHasChanged();
		}
	}

	public IEnumerable<SurveyQuestionModel> GetAllQuestions()
	{
		// Reads the designer's _questions field directly and returns its AllQuestions.
		return Designer._questions.AllQuestions;
	}

	/// <summary>
	/// A nested question gets its parent's children, and a top-level question gets the designer's
	/// root collection, so the result is the question's own sibling level.
	/// </summary>
	public SurveyQuestionModelCollection GetParentQuestions()
	{
		if (Question.Parent != null)
		{
			return Question.Parent.Children;
		}

		return Designer._questions;

	}

	/// <summary>
	/// The shared ending of the edit handlers: it flags the question as changed and asks the
	/// designer to refresh.
	/// </summary>
	private void MarkHasChanges()
	{
		Question.HasChanges = true;

		Designer.Refresh();
	}
}
