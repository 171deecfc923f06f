namespace MercuryClient.Data.Client;

public class Env
{
}
