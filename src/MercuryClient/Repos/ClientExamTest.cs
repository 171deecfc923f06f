namespace MercuryClient.Repos;

public class ClientExamTest
{
}
