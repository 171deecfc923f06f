namespace AlrivelSchooling.Models.Enums;

public enum DayofWeek
{
}
