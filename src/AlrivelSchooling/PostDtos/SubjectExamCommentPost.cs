namespace AlrivelSchooling.PostDtos;

public class SubjectExamCommentPost
{
}
