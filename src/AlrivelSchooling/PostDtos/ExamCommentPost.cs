namespace AlrivelSchooling.PostDtos;

public class ExamCommentPost
{
}
