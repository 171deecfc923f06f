using Microsoft.AspNetCore.Components;

namespace AlrivelComponents.Components;

public class InteractionBox : ComponentBase
{
    public enum MessageType { Question, Warning, Danger, Information }
    public enum ResponseType { None, Yes, No, OK, Cancel }
}
