/*
 * Two table kinds, Class and Teacher, valued 0 and 1.
 */
namespace AlrivelSchooling.Models.Enums;

public enum TypeOfTable
{
    Class,
    Teacher
}
