namespace AlrivelSchooling.Models;

public class Day
{
}
