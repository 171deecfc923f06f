/*
 * A class's declared possible count for an exam; students' actual counts are entered under it.
 */
using AlrivelSchooling.Models;

namespace AlrivelSchooling.ResultDtos;

public class ConsultationDeclarationResult
{
    public long Id { get; set; }

    public ClassResult Class { get; set; }

    public Exam Exam { get; set; }

    public int Possible { get; set; }
}
