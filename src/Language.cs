/// <summary>
/// Supported languages numbered from 0, so ENGLISH is the default value.
/// </summary>
public enum Language
{
    ENGLISH,
    SIMCHINESE,
    TRADCHINESE,
    GERMAN,
    FRENCH,
    SPANISH,
    JAPANESE
}
