// Stand-in for the Awesome.Iiko.ViewSession library (not served here). The real one hosts the plug-in's WPF views
// inside iikoFront; WPF doesn't run here, so there is nothing to open or close.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize() { }
        public static void Shutdown() { }
    }
}
