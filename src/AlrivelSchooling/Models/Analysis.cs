using AlrivelSchooling.Dtos;

namespace AlrivelSchooling.Models;

/// <summary>A student's exam result in a class: the final entry and the mark of each exam paper.</summary>
public class Analysis
{
    public CommentEntry Entry { get; set; }
    public IEnumerable<ExamMark> ExamMarks { get; set; }

    public class ExamMark
    {
        public int? Mark { get; set; }
        public double WeightedMark { get; set; }
    }
}
