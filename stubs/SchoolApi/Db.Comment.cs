// Part of the school API stand-in: subject comments, behaviour notes, class teacher remarks and admin comments.
using AlrivelSchooling.Dtos;
using AlrivelSchooling.Models;
using AlrivelSchooling.PostDtos;

namespace SchoolApi;

public partial class Db
{
    public List<SubjectExamCommentPost> SubjectComments { get; set; } = new();

    public List<BehaviourNote> BehaviourNotes { get; set; } = new();

    public List<ExamComment> ClassTeacherRemarks { get; set; } = new();

    public List<ExamComment> AdminComments { get; set; } = new();

    /// <summary>The exam results of a class's students with their subject comments; where none was added, one suggested from the mark.</summary>
    public List<CommentEntry> CommentEntries(string classId, long examId) => ExamAnalysis(classId, examId).Select(a =>
    {
        a.Entry.IsSuggested = a.Entry.Id == 0;
        if (a.Entry.IsSuggested)
            a.Entry.Entry.Comment = a.Entry.Entry.Mark switch
            {
                >= 80 => "Excellent work; keep it up.",
                >= 70 => "Very good work.",
                >= 60 => "Good work; aim higher.",
                _ when a.Entry.Entry.IsPass => "A fair pass; more effort is needed.",
                _ => "Below the pass mark; needs to work much harder."
            };
        return a.Entry;
    }).ToList();
}
