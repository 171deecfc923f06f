/*
 * Pairs a teacher with a list of profile results.
 */
using AlrivelSchooling.ResultDtos;

namespace AlrivelSchooling.Dtos;

public class TeacherProfileDto
{
    public TeacherDto Teacher { get; set; }

    public List<ProfileResult> Profiles { get; set; }
}
