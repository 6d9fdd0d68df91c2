/*
 * Carries one device's identifier, push token, push-table text and client type as a settable
 * record.
 */
using System;
using Velvobex.Portal.Database.Models;

namespace Velvobex.Portal.ServiceModel.Synchronization;

public class NotifyDeviceInfo
{
    public Guid Identifier { get; set; }
    public string PushToken { get; set; }
    public string PushTables { get; set; }
    public SyncDeviceType ClientType { get; set; }
}
