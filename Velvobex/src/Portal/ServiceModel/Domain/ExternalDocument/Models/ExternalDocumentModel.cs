/*
 * Describes an external document and derives two flags from its Type: Jpeg and Png count as
 * images, while Word, Powerpoint and Unknown count as downloads.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;

public class ExternalDocumentModel : PortalModel
{
	public string Title { get; set; }

	public string Subject { get; set; }

	public string Filename { get; set; }

	public ExternalDocumentType Type { get; set; }

	public bool IsImage => Type == ExternalDocumentType.Jpeg || Type == ExternalDocumentType.Png;

	/// <summary>
	/// Any other ExternalDocumentType value leaves both IsImage and IsDownload false.
	/// </summary>
	public bool IsDownload => Type == ExternalDocumentType.Word || Type == ExternalDocumentType.Powerpoint || Type == ExternalDocumentType.Unknown;
}
