namespace AlrivelSchooling.PutDtos;

internal class Placeholder
{
}
