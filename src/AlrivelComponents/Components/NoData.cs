using Microsoft.AspNetCore.Components;

namespace AlrivelComponents.Components;

public class NoData : ComponentBase
{
}
