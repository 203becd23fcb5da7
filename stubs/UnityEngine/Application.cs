// Stand-in for the Unity engine's Application (no engine here): language from the LANG setting, Quit ends the run, OpenURL is printed.
using System;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10, Russian = 30 }

    public partial class Application
    {
        public static SystemLanguage systemLanguage
        {
            get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English; }
        }

        public static void Quit()
        {
            Host.Out.WriteLine("Application.Quit");
            Host.quit = true;
        }

        public static void OpenURL(string url) { Host.Out.WriteLine("OpenURL " + url); }
    }
}
