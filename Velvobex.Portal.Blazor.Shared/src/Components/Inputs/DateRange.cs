/*
 * Holds a named period whose start and end may each be absent; the constructor only copies its
 * three arguments into settable properties.
 */
using System;
using Microsoft.AspNetCore.Components;
using System.Linq.Expressions;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs;

public class DateRange {
    public DateRange(string name, DateTimeOffset? startDate, DateTimeOffset? endDate) {
        Name = name;
        StartDate = startDate;
        EndDate = endDate;
    }

    public string Name { get; set; }
    public DateTimeOffset? StartDate { get; set; }
    public DateTimeOffset? EndDate { get; set; }
}
