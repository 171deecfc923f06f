/*
 * Kinds of Work, from Exercise up to Exam, valued 0 to 3.
 */
namespace AlrivelSchooling.Models.Enums;

public enum WorkType
{
    Exercise,
    Assignment,
    Test,
    Exam
}
