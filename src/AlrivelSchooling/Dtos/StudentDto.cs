/*
 * Holds a student as the pages carry it, with Age instead of a date of birth; FullName joins the
 * first and last names with a space.
 */
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.Dtos;

public class StudentDto
{
    public string Id { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string FullName => $"{FirstName} {LastName}";

    public Sex Sex { get; set; }

    public int Age { get; set; }

    /// <summary>The date the student joined the school.</summary>
    public DateTime Doj { get; set; }

    /// <summary>The guardian's phone number.</summary>
    public string Phone { get; set; }

    public bool IsActive { get; set; }

    public string FormId { get; set; }

    public Form Form { get; set; }

    /// <summary>
    /// Null maps to null. Only Id, the names, Sex, FormId and Form are copied, so the Student's
    /// other fields keep their defaults.
    /// </summary>
    public static explicit operator Student(StudentDto s) => s is null ? null : new()
    {
        Id = s.Id, FirstName = s.FirstName, LastName = s.LastName, Sex = s.Sex, FormId = s.FormId, Form = s.Form
    };
}
