namespace AlrivelSchooling.Dtos;

public class TeacherProfileDto
{
}
