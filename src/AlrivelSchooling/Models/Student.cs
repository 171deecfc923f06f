/*
 * A student record holding date of birth, join date and guardian phone. FullName joins the first
 * and last names with a space.
 */
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.Models;

public class Student
{
    public string Id { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string FullName => $"{FirstName} {LastName}";

    public Sex Sex { get; set; }

    public DateTime DateOfBirth { get; set; }

    /// <summary>The date the student joined the school.</summary>
    public DateTime Doj { get; set; }

    /// <summary>The guardian's phone number.</summary>
    public string Phone { get; set; }

    public bool IsActive { get; set; }

    public string FormId { get; set; }

    public Form Form { get; set; }
}
