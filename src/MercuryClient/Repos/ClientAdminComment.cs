namespace MercuryClient.Repos;

public class ClientAdminComment
{
}
