/*
 * Turns percentages into chart points spaced evenly across the width.
 */
using Microsoft.AspNetCore.Components;

namespace TeacherPortal.Pages.Klasses;

/// <summary>A line graph of percentages (0 to 100), in the order given.</summary>
public partial class Graph
{
    [Parameter] public List<int> Values { get; set; }

    private const int Width = 400, Height = 200, Left = 30, Top = 10;

    /// <summary>
    /// Maps 100 to Top and 0 to Height minus Top: Y(100) is 10 and Y(0) is 10 + 180 = 190.
    /// </summary>
    private static int Y(int percentage) => Top + (Height - 2 * Top) * (100 - percentage) / 100;

    private IEnumerable<(int X, int Y)> Points()
    {
        var values = Values ?? [];
        // With five values the step is (400 - 30 - 10) / 4 = 90, giving x = 30, 120, 210, 300,
        // 390; a single value sits at (400 + 30) / 2 = 215.
        var step = values.Count > 1 ? (Width - Left - Top) / (values.Count - 1) : 0;
        return values.Select((v, i) => (values.Count > 1 ? Left + i * step : (Width + Left) / 2, Y(v)));
    }
}
