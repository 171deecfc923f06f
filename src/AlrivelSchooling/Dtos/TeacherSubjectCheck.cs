namespace AlrivelSchooling.Dtos;

public class TeacherSubjectCheck
{
}
