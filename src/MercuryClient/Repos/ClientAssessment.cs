namespace MercuryClient.Repos;

public class ClientAssessment
{
}
