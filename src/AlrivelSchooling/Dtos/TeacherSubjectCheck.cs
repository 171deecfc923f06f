namespace AlrivelSchooling.Dtos;

/// <summary>The subject comments entered in one class of a teacher.</summary>
public class TeacherSubjectCheck
{
    public string ClassName { get; set; }

    public IEnumerable<AdminCommentDto> Comments { get; set; }
}
