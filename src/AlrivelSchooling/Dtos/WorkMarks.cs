namespace AlrivelSchooling.Dtos;

public class WorkMarks
{
}
