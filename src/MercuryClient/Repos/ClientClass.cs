namespace MercuryClient.Repos;

public class ClientClass
{
}
