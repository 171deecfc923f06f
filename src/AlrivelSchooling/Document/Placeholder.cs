namespace AlrivelSchooling.Document;

internal class Placeholder
{
}
