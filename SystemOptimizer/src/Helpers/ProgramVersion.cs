using System.Reflection;

namespace SystemOptimizer.Helpers
{
    /// <summary>
    /// This class defines method to retrieve Program's Version
    /// </summary>
    public class ProgramVersion
    {
        public static string GetProgramVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return version.Build.ToString();
        }
    }
}
