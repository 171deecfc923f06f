namespace AlrivelSchooling.ResultDtos;

public class ConsultationResult
{
}
