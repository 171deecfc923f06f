namespace AlrivelSchooling.PostDtos;

public class TimeRequestPost
{
}
