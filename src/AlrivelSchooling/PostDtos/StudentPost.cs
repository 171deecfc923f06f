namespace AlrivelSchooling.PostDtos;

/// <summary>A student in brief, as lists to pick from hold it.</summary>
public class StudentPost
{
    public string Id { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string FullName() => $"{FirstName} {LastName}";
}
