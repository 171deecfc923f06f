namespace AlrivelSchooling.Models.Enums;

/// <summary>Who set the work.</summary>
public enum ExamBoard
{
    Internal,
    MANEB,
    Cambridge
}
