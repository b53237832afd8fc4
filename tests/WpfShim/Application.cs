// Test-only shim, not WPF. WPF does not exist under Mono, and App (a System.Windows.Application)
// holds the constants that the program's data code reads, so loading App needs its base type. This
// assembly, named PresentationFramework 4.0.0.0, holds just that: an empty Application with the
// virtual OnStartup that App overrides. The tests copy it into their output; nothing of WPF runs.
namespace System.Windows
{
    public class Application
    {
        protected virtual void OnStartup(StartupEventArgs e)
        {
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }
}
