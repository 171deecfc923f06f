/*
 * Kinds of period (lesson, break and lunch), valued 0 to 2.
 */
namespace AlrivelSchooling.Models.Enums;

public enum TypeOfPeriod
{
    Lesson,
    Break,
    Lunch
}
