/*
 * Calls into the Android side of the app; KillApp ends the app's process at once.
 */
public class AndroidJavaUti
{
    public static void KillApp()
    {
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
}
