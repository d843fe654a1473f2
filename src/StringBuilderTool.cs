/*
 * Joins values into one string through a shared StringBuilder, each value written as its
 * ToString gives it.
 */
using System.Text;

public static class StringBuilderTool
{
    static StringBuilder sb = new StringBuilder();

    public static string ToString(params object[] _args)
    {
        sb.Length = 0;
        foreach (object arg in _args)
        {
            sb.Append(arg);
        }
        return sb.ToString();
    }
}
