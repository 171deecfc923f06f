namespace MercuryClient.Repos;

public class ClientMark
{
}
