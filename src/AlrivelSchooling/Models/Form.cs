namespace AlrivelSchooling.Models;

public class Form
{
}
