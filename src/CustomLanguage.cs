/*
 * The language a save and the language manager start with.
 */
public enum CustomLanguage
{
    English = 0,
}
