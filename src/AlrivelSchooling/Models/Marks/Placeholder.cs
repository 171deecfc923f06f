namespace AlrivelSchooling.Models.Marks;

internal class Placeholder
{
}
