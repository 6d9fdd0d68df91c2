/*
 * One export log row. Id and CustomerId are non-nullable Guids, so they read Guid.Empty when
 * unset.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.ExportLog;

public class ExportLogModel
{
	public Guid Id { get; set; }

	public Guid CustomerId { get; set; }

	public DateTimeOffset? Created { get; set; }

	public string Data { get; set; }

	public Guid? ObjectId { get; set; }

	public string TableName { get; set; }

	public Guid? UserId { get; set; }

	public string Key { get; set; }
}
