/*
 * Whether a BehaviourNote is bad (0) or good (1).
 */
namespace AlrivelSchooling.Models.Enums;

public enum TypeOfNote
{
    Bad,
    Good
}
