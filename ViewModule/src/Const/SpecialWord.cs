/*
 * Literal message texts for archive errors and success. SubItemErrors is a static field, unlike
 * the others, so it can be reassigned.
 */
namespace ViewModule.Const;

public class SpecialWord
{
    public const string CannotOpenAsArchive = "Cannot open the file as archive";

    public const string WrongPasswordToOpen = "Cannot open encrypted archive. Wrong password?";

    public const string WrongPasswordWithItem = "ERROR: Wrong password : ";

    public const string EverythingIsOk = "Everything is Ok";

    public static string SubItemErrors = "Sub items Errors:";
}
