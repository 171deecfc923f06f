namespace AlrivelSchooling.Models.Enums;

public enum State
{
}
