namespace MercuryClient.Repos;

public class ClientStudent
{
}
