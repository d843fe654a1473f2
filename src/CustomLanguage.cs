/*
 * The languages of the language table.
 */
public enum CustomLanguage
{
    English = 0,
    ChineseSimplified = 1,
    Spanish = 2,
}
