namespace MercuryClient.Repos;

public class ClientNews
{
}
