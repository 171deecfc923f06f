/*
 * A class as read back, with its form and subject objects alongside the ids and an active flag.
 */
using AlrivelSchooling.Models;

namespace AlrivelSchooling.ResultDtos;

public class ClassResult
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string FormId { get; set; }

    public Form Form { get; set; }

    public Subject Subject { get; set; }

    public string TeacherId { get; set; }

    public bool IsActive { get; set; }
}
