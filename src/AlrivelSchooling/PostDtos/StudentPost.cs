namespace AlrivelSchooling.PostDtos;

public class StudentPost
{
}
