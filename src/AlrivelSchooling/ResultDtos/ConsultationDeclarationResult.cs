namespace AlrivelSchooling.ResultDtos;

public class ConsultationDeclarationResult
{
}
