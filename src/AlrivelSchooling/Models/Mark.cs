using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.Models;

/// <summary>A student's score in a work.</summary>
public class Mark
{
    public string StudentId { get; set; }

    public int Score { get; set; }

    /// <summary>Whether a mark of this percentage passes: 50% at junior level, 40% at senior level.</summary>
    public static bool IsPass(double percentage, FormLevel level) =>
        percentage >= (level == FormLevel.Junior ? 50 : 40);

    /// <summary>The score as a whole percentage of the possible mark; null where either is missing or nothing was possible.</summary>
    public static int? GetPercentage(int? score, int? possibleMark) =>
        score is null || possibleMark is null or 0 ? null : (int)Math.Round(score.Value * 100.0 / possibleMark.Value);
}
