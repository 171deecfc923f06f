namespace MercuryClient.Repos;

public class ClientProfile
{
}
