namespace AlrivelSchooling.Models;

/// <summary>What the school API answered to a post, put or delete.</summary>
public class OperationResult
{
    public bool IsSuccess { get; set; }

    public string Message { get; set; }
}
