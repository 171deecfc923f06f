namespace AlrivelSchooling.Dtos;

/// <summary>A class of an exam and each of its students' consultation count.</summary>
public class TeacherConsultationCheck
{
    public string ClassName { get; set; }

    public IEnumerable<StudentConsultation> Consultations { get; set; }
}
