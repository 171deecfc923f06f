namespace AlrivelSchooling.PostDtos;

public class RegisterPost
{
}
