namespace AlrivelSchooling.Dtos;

/// <summary>A student's result in one subject: the entry of a report card, a forecast grade, an exam analysis and a subject comment.</summary>
public class ReportEntry
{
    /// <summary>The subject comment's id, where one was added.</summary>
    public long Id { get; set; }
    public string Subject { get; set; }
    public int Mark { get; set; }
    public string Symbol { get; set; }
    public bool IsPass { get; set; }
    public int Position { get; set; }
    /// <summary>The consultation percentage, where consultations were declared.</summary>
    public int? Consultation { get; set; }
    public string Comment { get; set; }
    public string Teacher { get; set; }
}
