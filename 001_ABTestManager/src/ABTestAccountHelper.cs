/*
 * Holds the process-wide current role for each A/B test; both start at the default role "a" until
 * an assignment sets them.
 */
namespace ABTestManager
{
    public class ABTestAccountHelper
    {
        public const string defaultRole = "a";
        static string userRole = defaultRole;
        public static string UserRole { get => userRole; set => userRole = value; }
        
        static string abUseCajWebApi = defaultRole;
        public static string ABUseCajWebApi { get => abUseCajWebApi; set => abUseCajWebApi = value; }
    }
}
