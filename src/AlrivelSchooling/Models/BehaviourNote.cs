using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.Models;

/// <summary>A good or bad note on a student's behaviour during an exam period.</summary>
public class BehaviourNote
{
    public long Id { get; set; }

    public string StudentId { get; set; }

    public long ExamId { get; set; }

    public TypeOfNote Type { get; set; }

    public string Note { get; set; }
}
