namespace AlrivelSchooling.Models;

public class Newsletter
{
}
