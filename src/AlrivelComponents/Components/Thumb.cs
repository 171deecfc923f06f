using Microsoft.AspNetCore.Components;

namespace AlrivelComponents.Components;

public class Thumb : ComponentBase
{
}
