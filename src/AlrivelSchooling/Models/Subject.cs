/*
 * A subject, known by its Id and Name.
 */
namespace AlrivelSchooling.Models;

public class Subject
{
    public string Id { get; set; }

    public string Name { get; set; }
}
