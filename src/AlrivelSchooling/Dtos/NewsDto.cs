namespace AlrivelSchooling.Dtos;

public class NewsDto
{
}
