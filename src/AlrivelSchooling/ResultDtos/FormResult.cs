namespace AlrivelSchooling.ResultDtos;

public class FormResult
{
}
