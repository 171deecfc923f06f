// Part of the school API stand-in: consultations, their declarations and counts, and uploaded assignments.
using AlrivelSchooling;
using AlrivelSchooling.PostDtos;

namespace SchoolApi;

public partial class Db
{
    public List<ConsultationPost> Consultations { get; set; } = new();

    public List<ConsultationDeclarationPost> ConsultationDeclarations { get; set; } = new();

    public List<ConsultationCountPost> ConsultationCounts { get; set; } = new();

    public List<AssignmentPost> Assignments { get; set; } = new();
}
