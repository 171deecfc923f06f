namespace MercuryClient.Repos;

public class ClientWork
{
}
