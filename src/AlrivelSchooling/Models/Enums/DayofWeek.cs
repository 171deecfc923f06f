/*
 * Monday-first weekdays, with Monday 0 through Sunday 6.
 */
namespace AlrivelSchooling.Models.Enums;

public enum DayofWeek
{
    Monday,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday,
    Sunday
}
