namespace AlrivelSchooling.Dtos;

public class EntryDto
{
}
