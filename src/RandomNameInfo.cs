/*
 * Joins three name parts into one Name string, with no separator.
 */
using UnityEngine;

public class RandomNameInfo
{
    public string Name;
    public RandomNameInfo(string first, string second, string third)
    {
        Name = first + second + third;
    }

}
