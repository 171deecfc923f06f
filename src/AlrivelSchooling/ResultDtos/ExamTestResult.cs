namespace AlrivelSchooling.ResultDtos;

public class ExamTestResult
{
}
