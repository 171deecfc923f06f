/*
 * A student's sex, held by both Student and StudentDto.
 */
namespace AlrivelSchooling.Models.Enums;

public enum Sex
{
    Male,
    Female
}
