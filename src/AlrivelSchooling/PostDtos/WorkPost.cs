namespace AlrivelSchooling.PostDtos;

public class WorkPost
{
}
