namespace MercuryClient.Repos;

public class ClientForm
{
}
