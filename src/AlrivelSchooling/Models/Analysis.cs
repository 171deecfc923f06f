namespace AlrivelSchooling.Models;

public class Analysis
{
}
