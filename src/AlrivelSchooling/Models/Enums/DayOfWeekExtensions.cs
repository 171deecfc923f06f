/*
 * Converts System.DayOfWeek to the Monday-first DayofWeek: Sunday (0) becomes 6, and Monday (1)
 * becomes 0.
 */
namespace AlrivelSchooling.Models.Enums;

public static class DayOfWeekExtensions
{
    public static DayofWeek GetDayofWeek(this DayOfWeek day) => (DayofWeek)(((int)day + 6) % 7);
}
