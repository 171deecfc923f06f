/*
 * Holds the Statistic that a parent component passes in as a Blazor parameter.
 */
using AlrivelSchooling;
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Klasses;

/// <summary>A student's mark statistics.</summary>
public partial class PerformanceAnalysis
{
    [Parameter] public Statistic Statistic { get; set; }
}
