using Microsoft.AspNetCore.Components;

namespace AlrivelComponents.Components;

public class Authenticate : ComponentBase
{
}
