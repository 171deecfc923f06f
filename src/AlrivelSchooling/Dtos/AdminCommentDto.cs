namespace AlrivelSchooling.Dtos;

public class AdminCommentDto
{
}
