/*
 * Form levels: Mark.IsPass needs 50% for Junior and 40% for Senior.
 */
namespace AlrivelSchooling.Models.Enums;

public enum FormLevel
{
    Junior,
    Senior
}
