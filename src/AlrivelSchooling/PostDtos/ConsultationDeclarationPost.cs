namespace AlrivelSchooling.PostDtos;

public class ConsultationDeclarationPost
{
}
