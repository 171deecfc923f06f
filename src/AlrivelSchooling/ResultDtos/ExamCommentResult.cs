namespace AlrivelSchooling.ResultDtos;

public class ExamCommentResult
{
}
