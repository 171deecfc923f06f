/*
 * One attendance entry as read back, with the whole school day and the student's state.
 */
using AlrivelSchooling.Models;
using AlrivelSchooling.Models.Enums;

namespace AlrivelSchooling.ResultDtos;

public class RegisterResult
{
    public long Id { get; set; }

    public Day Day { get; set; }

    public string StudentId { get; set; }

    public State State { get; set; }
}
