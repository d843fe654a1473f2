/*
 * Scene-change state: isLoading is set when a scene change starts and cleared by the screen that
 * comes up once it is ready.
 */
public class CusSceneManager : SimpleSingleton<CusSceneManager>
{
    public bool isLoading;
}
