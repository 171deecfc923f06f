namespace AlrivelSchooling.Extensions;

internal class Placeholder
{
}
