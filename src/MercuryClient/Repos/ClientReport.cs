namespace MercuryClient.Repos;

public class ClientReport
{
}
