namespace MercuryClient.Repos;

public class ClientExam
{
}
