namespace AlrivelSchooling.Dtos;

public class TeacherConsultationCheck
{
}
