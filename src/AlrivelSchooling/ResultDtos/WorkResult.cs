namespace AlrivelSchooling.ResultDtos;

public class WorkResult
{
}
