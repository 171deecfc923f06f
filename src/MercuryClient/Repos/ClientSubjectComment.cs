namespace MercuryClient.Repos;

public class ClientSubjectComment
{
}
