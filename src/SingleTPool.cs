/*
 * Gives each pool type T one shared instance, made on the first Instance read and reused
 * afterwards, as SimpleSingleton does.
 */
public class SingleTPool<T> : SimpleSingleton<T> where T : new()
{
}
