// Part of the school API stand-in: the one set of grading rules its computed results use.
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;

namespace SchoolApi;

public static class Grading
{
    /// <summary>Junior level: A to F; senior level: points 1 (best) to 9 (fail).</summary>
    public static string Symbol(double percentage, FormLevel level) => level == FormLevel.Junior
        ? percentage switch { >= 80 => "A", >= 70 => "B", >= 60 => "C", >= 50 => "D", _ => "F" }
        : percentage switch
        {
            >= 75 => "1", >= 70 => "2", >= 65 => "3", >= 60 => "4", >= 55 => "5",
            >= 50 => "6", >= 45 => "7", >= 40 => "8", _ => "9"
        };

    public static bool IsPass(double percentage, FormLevel level) => Mark.IsPass(percentage, level);
}
