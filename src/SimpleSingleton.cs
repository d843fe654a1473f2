/*
 * Creates one T per type argument on the first Instance read and reuses it afterwards.
 */
using UnityEngine;

public class SimpleSingleton<T> where T : new() {
    protected static T instance;
    public static T Instance {
        get {
            if(instance == null) {
                instance = new T();
            }
            return instance;
        }
    }
}
