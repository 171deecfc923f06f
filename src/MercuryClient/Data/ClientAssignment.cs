namespace MercuryClient.Data;

public class ClientAssignment
{
}
