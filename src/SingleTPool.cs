/*
 * Gives each pool type T one shared instance, made on the first Instance read and reused
 * afterwards.
 */
public class SingleTPool<T> where T : new()
{
    protected static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
