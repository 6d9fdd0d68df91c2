using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    using System.Collections.Concurrent;
    using System.Collections.ObjectModel;
    using Velvobex.Portal.ServiceModel.Types.Surveys;
    using ServiceStack;

    /// <summary>
    /// SurveyQuestionModelCollection
    /// </summary>
    /// <seealso cref="ObservableCollection{T}" />
    public class SurveyQuestionModelCollection : ObservableCollection<SurveyQuestionModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SurveyQuestionModelCollection"/> class.
        /// </summary>
        public SurveyQuestionModelCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SurveyQuestionModelCollection"/> class.
        /// </summary>
        /// <param name="parent">The parent question.</param>
        public SurveyQuestionModelCollection(SurveyQuestionModel parent) : this()
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SurveyQuestionModelCollection"/> class that contains elements copied from the specified collection
        /// and has sufficient capacity to accommodate the number of elements copied.
        /// </summary>
        /// <param name="questions">The collection whose elements are copied to the new list.</param>
        public SurveyQuestionModelCollection(IEnumerable<SurveyQuestionModel> questions) : base(questions)
        {
        }

        /// <summary>
        /// Gets the structure parent for this question set.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        [IgnoreDataMember]
        public SurveyQuestionModel Parent { get; set; }

        /// <summary>
        /// Finds the question relating to the specified question Id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public SurveyQuestionModel FindQuestion(string id)
        {
            // Only direct members are checked first, so a match at this level wins over a deeper
            // match with the same Id.
            var question = this.Where(q => q.Id == id).FirstOrDefault();
            if (question != null)
            {
                return question;
            }

            // Depth-first: the first child subtree holding the Id returns, and later siblings are
            // not searched.
            foreach (var child in this)
            {
                // A child with null Children is skipped; FixRelationships fills it only for
                // questions that can have children.
                var result = child.Children?.FindQuestion(id);

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        public int Level
        {
            get
            {
                // A top-level collection has no Parent and yields 0; each question above it adds
                // one.
                var level = 0;

                var parent = Parent;

                while (parent != null)
                {
                    level++;

                    parent = parent.Parent;
                }

                return level;
            }
        }

        /// <summary>
        /// Fixes the relationships between questions and its children.
        /// </summary>
        public void FixRelationships()
        {
            foreach (var question in this)
            {
                // Children is created before wiring, so FixChildren never walks a null collection.
                if (question.CanHaveChildren && question.Children == null)
                {
                    question.Children = new SurveyQuestionModelCollection();
                }

                if (question.CanHaveChildren)
                {
                    question.Children.Parent = question;
                    // Recurses through FixChildren into every nested level, so one call on the
                    // root repairs the whole tree.
                    this.FixChildren(question);
                }
            }
        }

        /// <summary>
        /// Fixes the children.
        /// </summary>
        /// <param name="question">The question.</param>
        private void FixChildren(SurveyQuestionModel question)
        {
            foreach (var child in question.Children)
            {
                child.Parent = question;
                // Repeats the collection's Parent assignment for each child; the result is the
                // same as one assignment.
                question.Children.Parent = question;
            }
            question.Children.FixRelationships();
        }

        /// <summary>
        /// Re-numbers items in the collection.
        /// </summary>
        public void ReNumber()
        {
            // Global order starts at 1 and auto-numbering starts enabled for the root.
            this.ReNumberInternal(1, false);
        }

        /// <summary>
        /// Re-numbers sort order and question autonumbers.
        /// </summary>
        /// <param name="sortOrderGlobal">The sort order global.</param>
        /// <param name="disableAutoNumber">if set to <c>true</c> [disable automatic number].</param>
        /// <returns>The next sort order</returns>
        private int ReNumberInternal(int sortOrderGlobal, bool disableAutoNumber)
        {
            foreach (var question in this)
            {
                // Local sort order goes in steps of 10 by position: first 10, second 20, third 30.
                var sortOrder = (this.IndexOf(question) + 1) * 10;
                if (question.SortOrder != sortOrder)
                {
                    question.SortOrder = sortOrder;
                    // A question is flagged only when a value really changes, so renumbering an
                    // unchanged tree adds no changes.
                    question.HasChanges = true;
                }

                if (question.SortOrderGlobal != sortOrderGlobal)
                {
                    // The global counter runs depth-first across the tree: a parent at 3 with two
                    // children gives 4 and 5 to the children, and the next sibling gets 6.
                    question.SortOrderGlobal = sortOrderGlobal++;
                    question.HasChanges = true;
                }
                else
                {
                    sortOrderGlobal++;
                }

                // An empty number is stored when numbering is off for this question or any
                // ancestor.
                var autoNumber = string.Empty;
                if (!disableAutoNumber && !question.DisableAutoNumber)
                {
                    if (question.Parent != null &&
                        question.Parent.Template == SurveyQuestionTemplate.Repeat &&
                        question.Parent.Configuration.PassThroughNumber)
                    {
                        // Position counts only siblings that keep auto-numbering, so skipped
                        // questions leave no gap: with the second of three skipped, the third gets
                        // "2.".
                        autoNumber = $"#.{this.Where(i => !i.DisableAutoNumber).ToList().IndexOf(question) + 1}.";
                    }
                    else
                    {
                        autoNumber = $"{this.Where(i => !i.DisableAutoNumber).ToList().IndexOf(question) + 1}.";
                    }

                    // By operator precedence this reads (parent is not Repeat) OR (parent is
                    // Repeat with pass-through). A child of a Repeat without pass-through starts
                    // again from "1." with no prefix.
                    if (question.Parent != null &&
                        question.Parent.Template != SurveyQuestionTemplate.Repeat ||
                        (question.Parent != null &&
                        question.Parent.Template == SurveyQuestionTemplate.Repeat &&
                        question.Parent.Configuration.PassThroughNumber))
                    {
                        // Prefixes the parent's number, which is already set because parents are
                        // numbered before their children: parent "2." and child position 1 give
                        // "2.1.".
                        autoNumber = question.Parent.AutoNumber + autoNumber;
                    }
                }

                if (question.AutoNumber != autoNumber)
                {
                    question.AutoNumber = autoNumber;
                    question.HasChanges = true;
                }

                if (question.CanHaveChildren && question.Children != null)
                {
                    // Hands on the running global counter and the combined disable flag, so a
                    // disabled parent turns off numbering for its whole subtree.
                    sortOrderGlobal = question.Children.ReNumberInternal(sortOrderGlobal, disableAutoNumber || question.DisableAutoNumber);
                }
            }

            return sortOrderGlobal;
        }

        /// <summary>
        /// Deletes the specified question.
        /// </summary>
        /// <param name="question">The question.</param>
        public void DeleteQuestion(SurveyQuestionModel question)
        {
            // Marks the question only; it stays in the collection until CommitChanges removes it.
            question.Deleted = true;
            question.HasChanges = true;

            // Throws if a question that can have children has null Children.
            if (question.CanHaveChildren && question.Children.Any())
            {
                foreach (var child in question.Children)
                {
                    // Iterating Children while deleting from it is allowed here because
                    // DeleteQuestion only sets flags and never removes items.
                    question.Children.DeleteQuestion(child);
                }
            }
        }

        /// <summary>
        /// Gets the changes.
        /// </summary>
        /// <param name="copy">if set to <c>true</c> [copy].</param>
        public IEnumerable<SurveyQuestionModel> GetChanges(bool copy = true)
        {
            // Union removes duplicates by reference equality unless the type overrides Equals.
            // Child changes are gathered as live questions and copied here with the direct
            // members when copy is set.
            var changes = this.Where(q => q.Deleted || q.HasChanges)
                .Union(this.SelectMany(q => GetChangedChildren(q)))
                .Select(q => copy ? q.CreateCopy() : q)
                .ToList();

            // The result is built once, so the copies a caller receives are the ones whose
            // Children are nulled here.
            if (copy)
            {
                foreach (var change in changes.Where(q => q.Children != null))
                {
                    change.Children = null;
                }
            }

            return changes;
        }

        /// <summary>
        /// Gets the dependant questions.
        /// </summary>
        /// <param name="dependancyOf">The dependency of.</param>
        /// <returns>IEnumerable&lt;SurveyQuestionModel&gt;.</returns>
        public IEnumerable<SurveyQuestionModel> GetDependantQuestions(string dependancyOf)
        {
            // Searches the whole subtree, not just direct members.
            return this.AllQuestions.Where(q => q.Configuration.DependencyOf == dependancyOf);
        }

        /// <summary>
        /// Gets the question parents.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        /// <returns>IEnumerable&lt;SurveyQuestionModel&gt;.</returns>
        public IEnumerable<SurveyQuestionModel> GetQuestionParents(string questionId)
        {
            var question = this.AllQuestions.Where(q => q.Id == questionId).FirstOrDefault();
            // Throws if the Id is not found, because question would be null.
            if (string.IsNullOrWhiteSpace(question.ParentSurveyQuestionId))
            {
                // Walks up by ParentSurveyQuestionId and yields only the top-most ancestor, or the
                // question itself when it has no parent Id.
                yield return question;
            }
            else
            {
                foreach (var parent in this.GetQuestionParents(question.ParentSurveyQuestionId))
                {
                    yield return parent;
                }
            }
        }

        /// <summary>
        /// Commits the changes.
        /// </summary>
        public void CommitChanges()
        {
            // Passing false returns the live questions, not copies. ToArray takes a snapshot so
            // removals do not change the sequence while it is read.
            foreach (var question in this.GetChanges(false).ToArray())
            {
                if (question.Deleted)
                {
                    // Deleted is cleared before removal, so a question that is later added back
                    // starts clean.
                    question.Deleted = false;
                    if (question.Parent == null)
                    {
                        this.Remove(question);
                    }
                    else
                    {
                        // Parent-owned questions are removed from their parent's collection,
                        // because this collection holds only top-level items.
                        question.Parent.Children.Remove(question);
                    }
                }
                else
                {
                    question.HasChanges = false;
                }
            }
        }

        /// <summary>
        /// Gets the changed children.
        /// </summary>
        /// <param name="q">The q.</param>
        private IEnumerable<SurveyQuestionModel> GetChangedChildren(SurveyQuestionModel q)
        {
            // A null question or null Children counts as having no changes.
            return q == null || q.Children == null
                ? new List<SurveyQuestionModel>()
                : q.Children.GetChanges(false);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has changes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has changes; otherwise, <c>false</c>.
        /// </value>
        public bool HasChanges { get { return this.GetChanges().Any(); } }

        /// <summary>
        /// Gets all questions.
        /// </summary>
        /// <value>
        /// All questions.
        /// </value>
        public IEnumerable<SurveyQuestionModel> AllQuestions
        {
            get
            {
                // Pre-order: direct members first, then the descendants of each member. Throws if
                // a question that can have children has null Children.
                return this.Union(this.Where(q => q.CanHaveChildren).SelectMany(q => q.Children.AllQuestions));
            }
        }

        /// <summary>
        /// Gets the unique name.
        /// </summary>
        /// <param name="name">The name.</param>
        public string GetUniqueName(string name)
        {
            // Counts prefix matches across the tree. "Q" with "Q 1" and "Q 2" present gives "Q 3".
            // A name like "Qx" also counts, and a null Name throws.
            var count = this.AllQuestions.Count(q => q.Name.StartsWith(name));
            return $"{name} {count + 1}";
        }
    }
}
