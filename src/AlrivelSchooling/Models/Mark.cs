namespace AlrivelSchooling.Models;

public class Mark
{
}
