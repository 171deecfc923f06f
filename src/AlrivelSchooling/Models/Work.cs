namespace AlrivelSchooling.Models;

public class Work
{
}
