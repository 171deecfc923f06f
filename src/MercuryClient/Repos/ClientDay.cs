namespace MercuryClient.Repos;

public class ClientDay
{
}
