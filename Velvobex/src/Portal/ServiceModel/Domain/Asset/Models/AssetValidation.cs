/*
 * Models which asset fields a hierarchy requires through CompulsoryFlags, with one character per
 * field position. IsMandatory, IsAdvisory, IsOptional and IsNotApplicable test for 'Y', 'A', 'O'
 * and 'N'. The two-key indexer reads through the same check and rewrites the string when set.
 * AssetValidationFieldModel pairs a position with a name and a field.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.Text;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    public class AssetValidationFieldModel
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Field { get; set; }
    }

    public class AssetValidationModel : PortalModel
    {
        public string HierarchyId { get; set; }
        public string ProjectId { get; set; }
        public string SystemId { get; set; }
        public string SubSystemId { get; set; }
        public string SubSystemTypeId { get; set; }
        public string CompulsoryFlags { get; set; }
        public string DefaultCompulsoryFlags { get; set; }
        public bool IsInScope { get; set; }

        public bool IsMandatory(int index) => IsValidationSet(index, 'Y');

        public bool IsAdvisory(int index) => IsValidationSet(index, 'A');

        public bool IsOptional(int index) => IsValidationSet(index, 'O');

        public bool IsNotApplicable(int index) => IsValidationSet(index, 'N');

        private bool IsValidationSet(int index, char value)
        {
            // An empty string or a position past the end counts as 'N'. With flags "YA", index 5
            // is not applicable, and every other check on it is false.
            if (string.IsNullOrWhiteSpace(CompulsoryFlags) || index > CompulsoryFlags.Length - 1)
            {
                return value == 'N';
            }
            return CompulsoryFlags[index] == value;
        }

        public bool this[ char option, int index ]
        {
            get => IsValidationSet( index, option );
            set
            {
                // Setting a flag to what it already is does nothing. True writes option at index,
                // false clears it to 'N', and an index past the end throws.
                if (IsValidationSet(index, option) == value) return;
                var sb = new StringBuilder( CompulsoryFlags );
                // With flags "YAO", this['Y', 2] = true gives "YAY", and this['Y', 0] = false
                // gives "NAO". Null flags build an empty builder, so setting true there throws.
                sb[index] = value ? option : 'N';
                CompulsoryFlags = sb.ToString();
            }
        }
    }
}
