namespace AlrivelSchooling.ResultDtos;

public class ClassResult
{
}
