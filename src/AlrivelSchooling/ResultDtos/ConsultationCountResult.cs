/*
 * One student's entered consultation count, as read back under a declaration.
 */
using AlrivelSchooling.Dtos;

namespace AlrivelSchooling.ResultDtos;

public class ConsultationCountResult
{
    public string StudentId { get; set; }

    public StudentDto Student { get; set; }

    public int Actual { get; set; }
}
