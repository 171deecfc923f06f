namespace AlrivelSchooling.PostDtos;

public class MarkPost
{
}
