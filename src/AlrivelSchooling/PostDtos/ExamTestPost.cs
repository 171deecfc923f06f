/*
 * Links a work to an exam with its weight, in percent.
 */
namespace AlrivelSchooling.PostDtos;

public class ExamTestPost
{
    public long ExamId { get; set; }
    public string WorkId { get; set; }
    public int Weight { get; set; }
}
