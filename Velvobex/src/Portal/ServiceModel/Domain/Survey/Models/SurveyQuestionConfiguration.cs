/*
 * Holds a survey question's display and behaviour settings and converts them to and from a
 * URL-encoded "Key=value&Key=value" string. Deserialize splits that string into a dictionary of
 * still-encoded values. The GetConfigValue helpers decode each value when it is read and fall back
 * to a default, and each property is then assigned from the key that matches its name. Serialize
 * walks the public writable properties by reflection, compares each one with a freshly constructed
 * instance and writes only those that differ. In list properties, items of the ISerializable
 * classes at the end of the file are separated by ';' and other items by ','; Deserialize splits
 * the pipe-separated item text back apart by position.
 */
using ServiceStack.DataAnnotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    /// <summary>
    /// A freshly constructed instance already carries the Deserialize defaults, such as Maximum
    /// 100, Precision 2 and Orientation "Auto". Serialize builds one of these as the baseline it
    /// compares against.
    /// </summary>
    public class SurveyQuestionConfiguration
    {
        /// <summary>
        /// Deserialize sets this field directly from FontFamily, so loading a configuration never
        /// runs the setter's side effect on FontFamily.
        /// </summary>
        private bool _isFontIcon;
        /// <summary>
        /// Raw values from the last Deserialize call, still URL-encoded and keyed by the text
        /// before '='. The getters below decode a value only when it is read.
        /// </summary>
        private Dictionary<string, string> _configuration = new Dictionary<string, string>();

        /// <summary>
        /// Running Deserialize on an empty string applies every read default, which Serialize
        /// relies on to recognise values that need not be written.
        /// </summary>
        public SurveyQuestionConfiguration()
        {
            Deserialize("");
        }

        /// <summary>
        /// Properties that Deserialize never reads keep their type defaults, because this
        /// constructor assigns nothing else.
        /// </summary>
        public SurveyQuestionConfiguration(string configuration)
        {
            Deserialize(configuration);
        }

        public bool LabelOnTop { get; set; }

        public bool LabelOnTopWp { get; set; }

        public string FontFamily { get; set; }

        /// <summary>
        /// Switching the flag on sets FontFamily to "icomoon", and switching it off clears that
        /// value. Setting it to its current value leaves FontFamily as it is.
        /// </summary>
        public bool IsFontIcon
        {
            get => _isFontIcon;
            set
            {
                if (value != _isFontIcon)
                {
                    // Only a real change of the flag touches FontFamily. Turning it off clears
                    // FontFamily only when it still holds "icomoon", so a font the user chose
                    // afterwards survives.
                    FontFamily = value ? "icomoon" : (FontFamily == "icomoon" ? string.Empty : FontFamily);
                }

                _isFontIcon = value;
            }
        }

        public List<QuestionOption> Options { get; set; }

        public List<QuestionRelation> Relations { get; set; }

        public List<QuestionFilter> Filter { get; set; }

        public List<QuestionChildQuestion> ChildQuestions { get; set; }
        
        public List<QuestionLinkedRelation> LinkedRelations { get; set; }

        public string EmptyMessage { get; set; }

        public string ConfirmationMessage { get; set; }

        public string Width { get; set; }

        public string LabelWidth { get; set; }

        public string ControlWidth { get; set; }

        public int? FontSize { get; set; }

        public int? WPFontSize { get; set; }

        public string HorizontalAlignment { get; set; }

        public bool HasDependents { get; set; }

        public string DependencyOf { get; set; }

        public string DependencyValue { get; set; }

        public string DependencyValueNeg { get; set; }
        
        public bool HiddenByDefault { get; set; }

        public bool SelectSingleItem { get; set; }
        
        public bool RequireCorrectiveActionPicture { get; set; }
        
        public bool CorrectiveActionHiddenIfNotRequired { get; set; }

        public string CorrectiveActionTriggerValue { get; set; }
        
        public string CorrectiveActionTriggerValueNeg { get; set; }
        
        public string PictureTriggerValue { get; set; }
        
        public string PictureTriggerValueNeg { get; set; }
        
        public string NotesTriggerValue { get; set; }
        
        public string NotesTriggerValueNeg { get; set; }

        public string Expression { get; set; }

        public bool ExternalDependency { get; set; }

        public string ValueChangedExpression { get; set; }

        public string Url { get; set; }

        public string DocumentId { get; set; }

        public string Format { get; set; }

        public bool IsParentLabel { get; set; }

        public bool IsThreeState { get; set; }

        public string LabelFormat { get; set; }

        public string NfcQuestion { get; set; }

        public string ScanMatch { get; set; }

        public bool ShowLine { get; set; }

        public string LineColor { get; set; }

        public bool ReadOnly { get; set; }

        public int? Height { get; set; }

        public int? MaxItems { get; set; }

        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public int Precision { get; set; }

        public bool ShowTextBox { get; set; }

        public bool Multiselect { get; set; }

        public string WPLabelWidth { get; set; }

        public string WPControlWidth { get; set; }

        public bool WPShowLine { get; set; }

        public int? WPHeight { get; set; }

        public string WPHorizontalAlignment { get; set; }

        public int? ProgressCount { get; set; }

        public string DefaultValue { get; set; }

        public string Orientation { get; set; }

        public string TableName { get; set; }

        public string SortColumn { get; set; }

        public List<string> DisplayColumn { get; set; }

        public bool ExternallyUpdated { get; set; }

        public bool PassThroughNumber { get; set; }

        public string Callback { get; set; }

        public bool ShowViewedTimestamp { get; set; }

        public string DateFormat { get; set; }

        public string PictureType { get; set; }

        public bool QuickPhoto { get; set; }

        public bool IncludeInCopy { get; set; }

        public string PictureNotes { get; set; }

        public bool IsEmailAddress { get; set; }

        public int? VisibleScoreMin { get; set; }

        public int? VisibleScoreMax { get; set; }
        
        public bool PicturesHiddenIfNotRequired { get; set; }
        
        public bool NotesHiddenIfNotRequired { get; set; }

        public bool IsNfcEnabled { get; set; }

        public bool ShowDefaultValue { get; set; }

        public string ButtonAction { get; set; }

        public string Colour { get; set; }

        public int ItemsRequired { get; set; }

        public string Type { get; private set; }

        public string CaDescription { get; set; }

        public string CaRequiredAction { get; set; }

        public bool ShowCorrectiveActionBehaviour { get; set; }

        public bool ShowPictureBehaviour { get; set; }

        public bool ShowNotesBehaviour { get; set; }

        public bool CanHaveChildren { get; set; }

        public bool Published { get; set; }

        public bool EnableDefaultValue { get; set; }

        public bool ShowLabelOnTop { get; set; }

        public bool DisableNumberControls { get; set; }

        public string ExpandedItemIdString { get; set; }

        public bool HasRelations { get; set; }

        public string Placeholder { get; set; }

        public string RadButtonListOrientation { get; set; }

        public List<PickerItemModel> ListPickerItems { get; set; }

        public bool EnableParentLabel { get; set; }

        public string QuestionNumber { get; set; }

        public bool Icons { get; set; }

        public bool Custom { get; set; }

        /// <summary>
        /// The Ignore attribute keeps this flag out of Serialize. Deserialize recomputes it from
        /// TableName instead.
        /// </summary>
        [IgnoreAttribute]
        public bool IsDataBound { get; set; }

        /// <summary>
        /// Output is empty when every property matches the defaults. Because IsFontIcon is writable
        /// it is written too, even though Deserialize rebuilds that flag from FontFamily.
        /// </summary>
        public string Serialize()
        {
            var configuration = new System.Text.StringBuilder();

            // Property names become the keys. Renaming a property changes the key it is written
            // under, while Deserialize still reads the names passed to GetConfigValue, which for
            // LabelOnTopWp include the older key WPLabelOnTop.
            var allProperties = GetType()
                .GetProperties()
                .Where(p => p.CanWrite && !p.GetCustomAttributes(typeof(IgnoreAttribute), true).Any())
                .ToList();

            // Default values come from a new instance rather than from type defaults. For example,
            // Maximum 100 and HorizontalAlignment "Auto" are left out, while Maximum 50 is written
            // as "Maximum=50".
            var defaults = new SurveyQuestionConfiguration();

            foreach (var property in allProperties)
            {
                // PropertyInfo.CanWrite also holds for a private setter, so Type, which only
                // Deserialize assigns, is still written here.
                var value = property.GetValue(this);

                if (value == null)
                {
                    continue;
                }

                // The values are compared as boxed objects with Equals. Strings, numbers and
                // booleans therefore compare by value, but two list instances never match, so
                // lists fall through to the empty-count check below.
                if (value.Equals(property.GetValue(defaults)))
                {
                    continue;
                }

                // String is not an ICollection, so text properties take the plain branch even
                // though they are sequences.
                if (typeof(ICollection).IsAssignableFrom(property.PropertyType) &&
                    property.PropertyType.IsGenericType)
                {
                    var collection = (ICollection) value;
                    if (collection.Count == 0)
                    {
                        continue;
                    }

                    configuration.Append(property.Name);
                    configuration.Append('=');
                    // The kind of separator is chosen from the list's element type, not from the
                    // runtime type of each item.
                    if (typeof(ISerializable).IsAssignableFrom(property.PropertyType.GetGenericArguments()
                        .First()))
                    {
                        foreach (ISerializable thisSerialised in collection)
                        {
                            configuration.Append(HttpUtility.UrlEncode(thisSerialised.Serialize()));
                            // The encoded ';' survives the outer split on '&' and '='. It turns
                            // back into a real ';' when GetConfigValue decodes the value, and
                            // GetOptions then splits on it.
                            configuration.Append(HttpUtility.UrlEncode(";"));
                        }
                    }
                    else
                    {
                        foreach (var thisItem in collection)
                        {
                            configuration.Append(HttpUtility.UrlEncode(thisItem.ToString()));
                            // DisplayColumn is written this way, so ["A","B"] becomes "A,B," once
                            // decoded. The trailing comma is dropped by the split in Deserialize.
                            configuration.Append(HttpUtility.UrlEncode(","));
                        }
                    }
                }
                else
                {
                    configuration.Append(property.Name);
                    configuration.Append('=');
                    // Booleans are written as "True" or "False", and Deserialize compares them
                    // case-insensitively. UrlEncode turns spaces into '+', so "No data" is stored
                    // as "No+data".
                    configuration.Append(HttpUtility.UrlEncode(value.ToString()));
                }

                configuration.Append("&");
            }


            // This removes the '&' appended after the last written property, so "A=1&" ends as
            // "A=1".
            if (configuration.Length > 0)
            {
                configuration = configuration.Remove(configuration.Length - 1, 1);
            }

            return configuration.ToString();
        }

        /// <summary>
        /// This method resets only the properties it assigns by name. When it is called again on an
        /// existing instance, any other property, and the data-bound lists when TableName is blank,
        /// keep their earlier values.
        /// </summary>
        public void Deserialize(string configuration)
        {
            if (!string.IsNullOrWhiteSpace(configuration))
            {
                // Empty segments are dropped, so a doubled or trailing '&' is harmless. A key that
                // appears twice makes ToDictionary throw.
                _configuration = configuration
                    .Split(new[]
                    {
                        '&'
                    }, StringSplitOptions.RemoveEmptyEntries)
                    .ToDictionary(s => s.Split('=')[0], s =>
                    {
                        var split = s.Split('=');
                        // A segment with no '=' maps to itself, so "ReadOnly" alone stores the
                        // value "ReadOnly". Otherwise the value is the text after the first '='.
                        return split.Length == 1 ? split[0] : split[1];
                    });
            }
            else
            {
                _configuration = new Dictionary<string, string>();
            }

            LabelOnTop = GetConfigValue(nameof(LabelOnTop)).ToLowerInvariant() == "true";
            // The WPLabelOnTop key wins when both keys are present. The LabelOnTopWp key is used
            // only as the fallback default.
            LabelOnTopWp = GetConfigValue("WPLabelOnTop", GetConfigValue(nameof(LabelOnTopWp))).ToLowerInvariant() == "true";

            TableName = GetConfigValue(nameof(TableName));
            // This is set before the data-bound block below, which is parsed only when a table
            // name is present.
            IsDataBound = !string.IsNullOrWhiteSpace(TableName);

            Callback = GetConfigValue(nameof(Callback));

            ExternallyUpdated = GetConfigValue(nameof(ExternallyUpdated)).ToLowerInvariant() == "true";

            PassThroughNumber = GetConfigValue(nameof(PassThroughNumber)).ToLowerInvariant() == "true";

            FontSize = GetConfigValueInt(nameof(FontSize));

            Width = GetConfigValue(nameof(Width));
            LabelWidth = GetConfigValue(nameof(LabelWidth));
            ControlWidth = GetConfigValue(nameof(ControlWidth));

            LineColor = GetConfigValue(nameof(LineColor));
            ShowLine = GetConfigValue(nameof(ShowLine), string.Empty).ToLowerInvariant() == "true";

            // Booleans become true only for the exact text "true" in any case. A value such as "1"
            // or "yes" reads as false.
            ReadOnly = GetConfigValue(nameof(ReadOnly), "False").ToLowerInvariant() == "true";

            Height = GetConfigValueInt(nameof(Height));

            // HorizontalAlignment falls back to "Auto", while WPHorizontalAlignment falls back to
            // an empty string.
            HorizontalAlignment = GetConfigValue(nameof(HorizontalAlignment), "Auto");

            IsEmailAddress = GetConfigValue(nameof(IsEmailAddress), string.Empty).ToLowerInvariant() == "true";

            FontFamily = GetConfigValue(nameof(FontFamily));
            // Deriving the flag from the stored font keeps IsFontIcon consistent with FontFamily
            // without going through the setter.
            _isFontIcon = FontFamily == "icomoon";
            WPFontSize = GetConfigValueInt(nameof(WPFontSize));
            WPLabelWidth = GetConfigValue(nameof(WPLabelWidth));

            WPControlWidth = GetConfigValue(nameof(WPControlWidth));

            WPShowLine = GetConfigValue(nameof(WPShowLine)).ToLowerInvariant() == "true";
            WPHeight = GetConfigValueInt(nameof(WPHeight));
            WPHorizontalAlignment = GetConfigValue(nameof(WPHorizontalAlignment));

            EmptyMessage = GetConfigValue(nameof(EmptyMessage));

            ConfirmationMessage = GetConfigValue(nameof(ConfirmationMessage));

            HasDependents = GetConfigValue(nameof(HasDependents), string.Empty).ToLowerInvariant() == "true";

            DependencyOf = GetConfigValue(nameof(DependencyOf));

            DependencyValue = GetConfigValue(nameof(DependencyValue));

            DependencyValueNeg = GetConfigValue(nameof(DependencyValueNeg));

            // The Equals call with OrdinalIgnoreCase matches the lowercase comparison used by the
            // other flags.
            HiddenByDefault = GetConfigValue(nameof(HiddenByDefault), "false")
                .Equals("true", StringComparison.OrdinalIgnoreCase);

            SelectSingleItem = GetConfigValue(nameof(SelectSingleItem), "false")
                .Equals("true", StringComparison.OrdinalIgnoreCase);

            VisibleScoreMin = GetConfigValueInt(nameof(VisibleScoreMin));
            VisibleScoreMax = GetConfigValueInt(nameof(VisibleScoreMax));

            RequireCorrectiveActionPicture = GetConfigValue(nameof(RequireCorrectiveActionPicture), "false")
                .Equals("true", StringComparison.OrdinalIgnoreCase);
                
            CorrectiveActionHiddenIfNotRequired = GetConfigValue(nameof(CorrectiveActionHiddenIfNotRequired), "false")
                .Equals("true", StringComparison.OrdinalIgnoreCase);
                
            CorrectiveActionTriggerValue = GetConfigValue(nameof(CorrectiveActionTriggerValue));
            
            CorrectiveActionTriggerValueNeg = GetConfigValue(nameof(CorrectiveActionTriggerValueNeg));
  
            PicturesHiddenIfNotRequired = GetConfigValue(nameof(PicturesHiddenIfNotRequired), "false")
                .Equals("true", StringComparison.OrdinalIgnoreCase);

            PictureTriggerValue = GetConfigValue(nameof(PictureTriggerValue));

            PictureTriggerValueNeg = GetConfigValue(nameof(PictureTriggerValueNeg));

            NotesHiddenIfNotRequired = GetConfigValue(nameof(NotesHiddenIfNotRequired), "false")
                .Equals("true", StringComparison.OrdinalIgnoreCase);

            NotesTriggerValue = GetConfigValue(nameof(NotesTriggerValue));

            NotesTriggerValueNeg = GetConfigValue(nameof(NotesTriggerValueNeg));

            Expression = GetConfigValue(nameof(Expression));

            ExternalDependency = GetConfigValue(nameof(ExternalDependency), "false").Equals("true", StringComparison.OrdinalIgnoreCase);

            ValueChangedExpression = GetConfigValue(nameof(ValueChangedExpression));

            Url = GetConfigValue(nameof(Url));

            DocumentId = GetConfigValue(nameof(DocumentId));

            Format = GetConfigValue(nameof(Format));

            IsParentLabel = GetConfigValue(nameof(IsParentLabel), string.Empty).ToLowerInvariant() == "true";

            IsThreeState = GetConfigValue(nameof(IsThreeState), string.Empty).ToLowerInvariant() == "true";

            LabelFormat = GetConfigValue(nameof(LabelFormat));

            NfcQuestion = GetConfigValue(nameof(NfcQuestion));

            ScanMatch = GetConfigValue(nameof(ScanMatch));

            MaxItems = GetConfigValueInt(nameof(MaxItems));

            // A missing key and unparseable text both give the default, so "Maximum=abc" yields
            // 100, the same as no Maximum key at all.
            Minimum = GetConfigValueDouble(nameof(Minimum), 0d);

            Maximum = GetConfigValueDouble(nameof(Maximum), 100d);

            // A missing key and unparseable text give 2, but an explicit "Precision=0" stays 0.
            Precision = GetConfigValueInt(nameof(Precision)) ?? 2;

            ShowTextBox = GetConfigValue(nameof(ShowTextBox), string.Empty).ToLowerInvariant() == "true";

            Multiselect = GetConfigValue(nameof(Multiselect), string.Empty).ToLowerInvariant() == "true";

            DefaultValue = GetConfigValue(nameof(DefaultValue));

            IncludeInCopy = GetConfigValue(nameof(IncludeInCopy), string.Empty).ToLowerInvariant() == "true";
            // PictureNotes, ButtonAction and Colour have non-empty defaults, so Serialize writes
            // them only when they differ from those defaults.
            PictureNotes = GetConfigValue(nameof(PictureNotes), "Hidden");

            ButtonAction = GetConfigValue(nameof(ButtonAction), "Default");

            Colour = GetConfigValue(nameof(Colour), "Default");

            ShowViewedTimestamp = GetConfigValue(nameof(ShowViewedTimestamp), string.Empty).ToLowerInvariant() ==
                                  "true";

            DateFormat = GetConfigValue(nameof(DateFormat));

            ItemsRequired = GetConfigValueInt(nameof(ItemsRequired)) ?? 0;

            Type = GetConfigValue(nameof(Type));

            QuickPhoto = GetConfigValue(nameof(QuickPhoto), string.Empty).ToLowerInvariant() == "true";

            // GetOptions never returns null, so Options is always assigned here, as an empty list
            // when the key is absent.
            var options = GetOptions(GetConfigValue(nameof(Options)));
            if (options != null)
            {
                // Each option is "text|value|colour|addNew|confirmation". Empty fields keep their
                // positions, so an empty colour does not shift later fields.
                // The addNew flag is stored by appending " and Create New" to the value,
                // which QuestionOption.Serialize strips back off. For example, "Yes|Y||True" gives
                // Value "Y and Create New".
                Options = options.Select(o =>
                    {
                        // An option that is only "|" gives empty text and value.
                        var optionsArray = o.Split('|');
                        string optionText = optionsArray[0];
                        string optionValue = optionsArray.Length > 1 ? optionsArray[1] : null;
                        string colour = optionsArray.Length > 2 ? optionsArray[2] : null;
                        // bool.TryParse ignores case, so both "True" and "true" turn the flag on.
                        // A fourth field that is missing or not a boolean leaves it off.
                        bool addNew = optionsArray.Length >= 4 && bool.TryParse(optionsArray[3], out bool result) && result;
                        string confirmation = optionsArray.Length > 4 ? optionsArray[4] : null;
                        if (addNew)
                        {
                            // When the value field is absent, optionValue is null, and the check
                            // above needs at least four fields. An option with addNew set
                            // therefore always has an explicit value position.
                            optionValue += " and Create New";
                        }

                        return new QuestionOption
                        {
                            Text = optionText, Value = optionValue, Colour = colour, ConfirmationMessage = confirmation
                        };
                    })
                    .ToList();
            }


            var relations = GetOptions(GetConfigValue(nameof(Relations)));
            if (relations != null)
            {
                HasRelations = true;
                Relations = relations.Select(o =>
                    {
                        // Empty fields are dropped before indexing, so fields are taken by their
                        // position among the non-empty ones. For example, "Col|Q1" gives
                        // ChildColumn "Col" and ParentQuestion "Q1".
                        var relationsArray = o.Split('|', StringSplitOptions.RemoveEmptyEntries);
                        string childColumn = relationsArray[0];
                        string parentQuestion = relationsArray.Length > 1 ? relationsArray[1] : null;
                        return new QuestionRelation
                        {
                            ChildColumn = childColumn, ParentQuestion = parentQuestion
                        };
                    })
                    .ToList();
            }

            // Filter, child questions, linked relations, SortColumn and DisplayColumn are parsed
            // only for a data-bound question. Otherwise they stay as they were, null on a new
            // instance, and Serialize skips nulls.
            if (IsDataBound)
            {
                SortColumn = GetConfigValue(nameof(SortColumn));

                var filter = GetOptions(GetConfigValue(nameof(Filter)));
                var childQuestions = GetOptions(GetConfigValue(nameof(ChildQuestions)));
                var linkedRelations = GetOptions(GetConfigValue(nameof(LinkedRelations)));

                if (filter != null)
                {
                    Filter = filter.Select(f =>
                        {
                            // Each filter entry needs at least "column|comparison", and the value
                            // is optional. For example, "Status|eq" gives Value null.
                            var filterArray = f.Split('|');
                            string column = filterArray[0];
                            string comparison = filterArray[1];
                            string value = filterArray.Length > 2 ? filterArray[2] : null;
                            return new QuestionFilter {Column = column, Comparison = comparison, Value = value};
                        })
                        .ToList();
                }
                else
                {
                    Filter = new List<QuestionFilter>();
                }

                if (childQuestions != null)
                {
                    ChildQuestions = childQuestions.Select(q =>
                        {
                            // Each child entry needs both fields, "question|column".
                            var child = q.Split('|');
                            string question = child[0];
                            string column = child[1];
                            return new QuestionChildQuestion {Question = question, Column = column};
                        })
                        .ToList();
                }
                else
                {
                    ChildQuestions = new List<QuestionChildQuestion>();
                }

                if (linkedRelations != null)
                {
                    LinkedRelations = linkedRelations.Select(q =>
                        {
                            // Each linked relation needs all four fields, in the order table, link
                            // column, filter column, filter question.
                            var child = q.Split('|');
                            return new QuestionLinkedRelation
                            {
                                LinkTable = child[0], LinkColumn = child[1], FilterColumn = child[2],
                                FilterQuestion = child[3]
                            };
                        })
                        .ToList();
                }
                else
                {
                    LinkedRelations = new List<QuestionLinkedRelation>();
                }

                string displayColumn = GetConfigValue(nameof(DisplayColumn));
                // GetConfigValue returns an empty string rather than null for a missing key. This
                // branch therefore always runs, and an absent key gives an empty list.
                if (displayColumn != null)
                {
                    DisplayColumn = displayColumn.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
            }

            // Orientation is read outside the data-bound block, so every question gets at least
            // "Auto".
            Orientation = GetConfigValue(nameof(Orientation), "Auto");
        }

        /// <summary>
        /// The method is public, so callers can read keys that have no matching property. UrlDecode
        /// turns '+' back into a space, which reverses the encoding done in Serialize.
        /// </summary>
        public string GetConfigValue(string key, string defaultValue = "")
        {
            return _configuration.TryGetValue(key, out string value)
                ? (value != null ? HttpUtility.UrlDecode(value) : defaultValue)
                : defaultValue;
        }

        /// <summary>
        /// Parsing follows double.TryParse with the current culture, the same culture that
        /// value.ToString uses in Serialize.
        /// </summary>
        private double GetConfigValueDouble(string key, double defaultValue)
        {
            return _configuration.TryGetValue(key, out string value)
                ? double.TryParse(HttpUtility.UrlDecode(value), out double doubleValue)
                    ? doubleValue
                    : defaultValue
                : defaultValue;
        }


        /// <summary>
        /// Returns null both for a missing key and for text that is not an integer, so "Height="
        /// yields null. Callers that need a number supply their own fallback with "??".
        /// </summary>
        private int? GetConfigValueInt(string key)
        {
            return _configuration.TryGetValue(key, out string value)
                ? int.TryParse(HttpUtility.UrlDecode(value), out int intValue)
                    ? intValue
                    : (int?) null
                : null;
        }

        /// <summary>
        /// Blank input gives an empty list, not null. Splitting drops empty entries, including the
        /// one after the trailing ';' that Serialize appends.
        /// </summary>
        private IList<string> GetOptions(string optionsString)
        {
            var options = new List<string>();

            if (!string.IsNullOrWhiteSpace(optionsString))
            {
                return optionsString
                    .Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            }

            return options;
        }
    }

    /// <summary>
    /// Writes the five-field "text|value|colour|addNew|confirmation" form that Deserialize reads
    /// back by position. Null fields become empty.
    /// </summary>
    public class QuestionOption : ISerializable
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string Colour { get; set; }
        public string ConfirmationMessage { get; set; }

        public string Serialize()
        {
            var serialzed = new System.Text.StringBuilder();
            serialzed.Append(Text);
            // Every occurrence of the suffix is removed, so the value field holds the plain value.
            serialzed.AppendFormat("|{0}", Value?.Replace(" and Create New", ""));
            serialzed.AppendFormat("|{0}", Colour);
            // The flag is derived from the value's suffix rather than stored separately. For
            // example, Text "Yes" with Value "Y and Create New" gives "Yes|Y||True|".
            serialzed.AppendFormat("|{0}", Value != null && Value.EndsWith(" and Create New") ? true : false);
            serialzed.AppendFormat("|{0}", ConfirmationMessage);

            return serialzed.ToString();
        }
    }
    
    /// <summary>
    /// Writes "child|parent". Deserialize splits this with empty entries removed, so a null
    /// ChildColumn does not keep its position.
    /// </summary>
    public class QuestionRelation : ISerializable
    {
        public string ChildColumn { get; set; }
        public string ParentQuestion { get; set; }

        public string Serialize()
        {
            var serialzed = new System.Text.StringBuilder();
            serialzed.Append(ChildColumn);
            serialzed.AppendFormat("|{0}", ParentQuestion);

            return serialzed.ToString();
        }
    }

    /// <summary>
    /// Writes "question|column", the two fields Deserialize requires for each child question.
    /// </summary>
    public class QuestionChildQuestion : ISerializable
    {
        public string Question { get; set; }
        public string Column { get; set; }

        public string Serialize()
        {
            var serialzed = new System.Text.StringBuilder();
            serialzed.Append(Question);
            serialzed.AppendFormat("|{0}", Column);

            return serialzed.ToString();
        }
    }

    /// <summary>
    /// Writes "column|comparison|value". A null Value leaves a trailing empty field, which reads
    /// back as an empty string.
    /// </summary>
    public class QuestionFilter : ISerializable
    {
        public string Column { get; set; }
        public string Comparison { get; set; }
        public string Value { get; set; }

        public string Serialize()
        {
            var serialzed = new System.Text.StringBuilder();
            serialzed.Append(Column);
            serialzed.AppendFormat("|{0}", Comparison);
            serialzed.AppendFormat("|{0}", Value);

            return serialzed.ToString();
        }
    }

    /// <summary>
    /// Writes the four fields in the fixed order that Deserialize indexes from 0 to 3.
    /// </summary>
    public class QuestionLinkedRelation : ISerializable
    {
        public string LinkTable { get; set; }
        public string LinkColumn { get; set; }
        public string FilterColumn { get; set; }
        public string FilterQuestion { get; set; }

        public string Serialize()
        {
            var serialzed = new System.Text.StringBuilder();
            serialzed.Append(LinkTable);
            serialzed.AppendFormat("|{0}", LinkColumn);
            serialzed.AppendFormat("|{0}", FilterColumn);
            serialzed.AppendFormat("|{0}", FilterQuestion);

            return serialzed.ToString();
        }
    }
}
