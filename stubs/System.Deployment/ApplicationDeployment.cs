// Stand-in for System.Deployment.Application.ApplicationDeployment (ClickOnce): Mono's
// System.Deployment.dll is empty, so a type naming it fails to load. These programs are never
// network deployed, so CurrentDeployment throws InvalidDeploymentException, as it does then.

namespace System.Deployment.Application
{
    public class InvalidDeploymentException : SystemException
    {
        public InvalidDeploymentException(string message) : base(message) { }
    }

    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment() { }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidDeploymentException("Application identity is not set."); }
        }

        public bool IsFirstRun
        {
            get { return false; }
        }
    }
}
