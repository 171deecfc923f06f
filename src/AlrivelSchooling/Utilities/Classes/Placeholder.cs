namespace AlrivelSchooling.Utilities.Classes;

internal class Placeholder
{
}
