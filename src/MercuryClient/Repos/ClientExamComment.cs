namespace MercuryClient.Repos;

public class ClientExamComment
{
}
