using Microsoft.AspNetCore.Components;

namespace AlrivelComponents.Components;

public class MessageBox : ComponentBase
{
    public enum MessageType { Success, Ok, Error, Information, Info, Failure, Question, Warning }
}
