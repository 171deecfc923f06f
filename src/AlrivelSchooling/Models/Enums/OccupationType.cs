/*
 * Two kinds of occupation, Education and Employment, valued 0 and 1.
 */
namespace AlrivelSchooling.Models.Enums;

public enum OccupationType
{
    Education,
    Employment
}
