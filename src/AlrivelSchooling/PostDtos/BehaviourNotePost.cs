/*
 * A behaviour note as a separate post type, with the same fields as BehaviourNote.
 */
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.PostDtos;

public class BehaviourNotePost
{
    public long Id { get; set; }

    public string StudentId { get; set; }

    public long ExamId { get; set; }

    public TypeOfNote Type { get; set; }

    public string Note { get; set; }
}
