/*
 * Three satisfaction levels, ordered from GreatExperience to BadExperience.
 */
namespace ViewModule.Enums;

public enum Satisfaction
{
    GreatExperience,
    Generally,
    BadExperience
}
