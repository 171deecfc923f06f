namespace MercuryClient.Data.Client;

/// <summary>The portal's environment, read from wwwroot/env.json.</summary>
public class Env
{
    /// <summary>
    /// If env.json leaves this out, it stays false, and the non-development base URL is used.
    /// </summary>
    public bool IsDev { get; set; }
}
