namespace MercuryClient.Repos;

public class ClientTimesheet
{
}
