/*
 * A behaviour note as read back, with the whole student object in place of a student id.
 */
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.ResultDtos;

public class BehaviourNoteResult
{
    public long Id { get; set; }

    public long ExamId { get; set; }

    public Student Student { get; set; }

    public TypeOfNote Type { get; set; }

    public string Note { get; set; }
}
