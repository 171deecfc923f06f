namespace MercuryClient.Repos;

public class ClientNote
{
}
