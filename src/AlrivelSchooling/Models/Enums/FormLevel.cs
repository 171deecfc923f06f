namespace AlrivelSchooling.Models.Enums;

public enum FormLevel
{
}
