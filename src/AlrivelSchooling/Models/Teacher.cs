/*
 * A teacher account. FormalName gives title, first initial and surname, so Title "Dr", FirstName
 * "Jane" and LastName "Doe" yield "Dr J. Doe".
 */
namespace AlrivelSchooling.Models;

public class Teacher
{
    public string Id { get; set; }

    public string Password { get; set; }

    public string Title { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string FormalName => $"{Title} {FirstName?.FirstOrDefault()}. {LastName}".Trim();

    public bool IsAdmin { get; set; }

    public byte[] Data { get; set; }

    public string PicName { get; set; }
}
