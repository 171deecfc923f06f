namespace AlrivelSchooling.Dtos;

public class CommentEntry
{
}
