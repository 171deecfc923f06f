namespace AlrivelSchooling.Models;

public class Class
{
}
