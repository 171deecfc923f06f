namespace MercuryClient.Repos;

public class ClientConsultationCount
{
}
