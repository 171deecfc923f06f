namespace AlrivelSchooling.StaticClasses;

internal class Placeholder
{
}
