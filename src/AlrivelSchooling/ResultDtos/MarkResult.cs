namespace AlrivelSchooling.ResultDtos;

public class MarkResult
{
}
