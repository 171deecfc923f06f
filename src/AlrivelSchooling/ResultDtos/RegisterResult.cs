namespace AlrivelSchooling.ResultDtos;

public class RegisterResult
{
}
