using AlrivelSchooling.ResultDtos;

namespace AlrivelSchooling.Dtos;

/// <summary>A student and the consultation count entered for them, if any.</summary>
public class StudentConsultation
{
    public StudentDto Student { get; set; }

    public ConsultationCountResult ConsultationCount { get; set; }
}
