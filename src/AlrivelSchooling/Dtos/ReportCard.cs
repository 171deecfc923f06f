/*
 * Gathers one student's report for one exam: subject entries, average mark, class position,
 * comments, behaviour notes and PDF bytes.
 */
using AlrivelSchooling.Models;

namespace AlrivelSchooling.Dtos;

public class ReportCard
{
    public Student Student { get; set; }
    public Exam Exam { get; set; }
    public IEnumerable<ReportEntry> Entries { get; set; }
    public int AverageMark { get; set; }
    public string ClassPosition { get; set; }
    public string AdminComment { get; set; }
    public IEnumerable<BehaviourNote> BehaviourNotes { get; set; }
    public string ClassTeacherComment { get; set; }
    public byte[] PdfData { get; set; }
}
