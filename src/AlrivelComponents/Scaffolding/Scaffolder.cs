using Microsoft.AspNetCore.Components;

namespace AlrivelComponents.Scaffolding;

public class Scaffolder<T> : ComponentBase
{
    public class Reference
    {
    }
}
