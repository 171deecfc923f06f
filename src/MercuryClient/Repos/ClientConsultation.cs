namespace MercuryClient.Repos;

public class ClientConsultation
{
}
