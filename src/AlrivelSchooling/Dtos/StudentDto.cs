namespace AlrivelSchooling.Dtos;

public class StudentDto
{
}
