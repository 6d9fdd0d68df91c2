/*
 * Lookup entry as returned by queries, extending the shared portal model. Its filter and scoping
 * ids use the Ensure term, so AutoQuery Data always ANDs them, even on requests such as
 * GetBuildingStatuses that default to OR.
 */
using ServiceStack;

using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.LookUps.Models;

public class LookUpModel : PortalModel
{
	public string Code { get; set; }

	public string Name { get; set; }

	/// <summary>
	/// Ensure term: a supplied value is always required to match, instead of being ORed with other
	/// conditions.
	/// </summary>
	[QueryDataField(Term = QueryTerm.Ensure)]
	public string PrimaryFilter { get; set; }

	[QueryDataField(Term = QueryTerm.Ensure)]
	public string SecondaryFilter { get; set; }

	public string ExternalReference { get; set; }

	public decimal CustomFlag { get; set; }

	/// <summary>
	/// Held as string here, while the create/update command takes Guid? values. Like the
	/// neighboring ids, it is always applied as an AND filter.
	/// </summary>
	[QueryDataField(Term = QueryTerm.Ensure)]
	public string ProjectId { get; set; }

	[QueryDataField(Term = QueryTerm.Ensure)]
	public string DataGroupId { get; set; }

	[QueryDataField(Term = QueryTerm.Ensure)]
	public string HierarchyId { get; set; }

	public string Key { get; set; }

	/// <summary>
	/// Ordering value for the entry.
	/// </summary>
	public int SortOrder { get; set; }

	/// <summary>
	/// Built on read from Code and Name. Code "AB" with Name "Alpha" gives "AB | Alpha", and a null
	/// Code gives " | Alpha".
	/// </summary>
	public string DisplayName => Code + " | " + Name;

	/// <summary>
	/// Flag on the entry. It is false unless set.
	/// </summary>
	public bool IsNew { get; set; }

	/// <summary>
	/// Optional numbers mirroring the command's numeric attributes.
	/// </summary>
	public decimal? NumericAttribute1 { get; set; }

	public decimal? NumericAttribute2 { get; set; }

	public decimal? NumericAttribute3 { get; set; }

	/// <summary>
	/// Text slots matching the twelve validated on the command side.
	/// </summary>
	public string TextAttribute1 { get; set; }

	public string TextAttribute2 { get; set; }

	public string TextAttribute3 { get; set; }

	public string TextAttribute4 { get; set; }

	public string TextAttribute5 { get; set; }

	public string TextAttribute6 { get; set; }

	public string TextAttribute7 { get; set; }

	public string TextAttribute8 { get; set; }

	public string TextAttribute9 { get; set; }

	public string TextAttribute10 { get; set; }

	public string TextAttribute11 { get; set; }

	public string TextAttribute12 { get; set; }

	/// <summary>
	/// Raw JSON text carried as-is.
	/// </summary>
	public string JSON { get; set; }
}
