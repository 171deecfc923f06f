namespace MercuryClient.Repos;

public class ClientRegister
{
}
