/*
 * An exam period with an opening date and a nullable closing date.
 */
namespace AlrivelSchooling.Models;

public class Exam
{
    public long Id { get; set; }

    public string Description { get; set; }

    public DateTime OpeningDate { get; set; }

    public DateTime? ClosingDate { get; set; }
}
