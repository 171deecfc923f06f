namespace AlrivelSchooling.Models.Enums;

/// <summary>Where an online class meeting takes place.</summary>
public enum TypeOfMeeting
{
    Zoom,
    Teams,
    GoogleMeet
}
