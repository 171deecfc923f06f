namespace MercuryClient.Repos;

public class ClientConsultationDeclaration
{
}
