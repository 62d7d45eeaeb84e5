// Stand-in for the Android half of MAUI: the application class that Android constructs and starts.
// The platform's own part (handlers, window, rendering) is the device stand-in's, in stubs/Device.

using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
        {
            IPlatformApplication.Current = this;
        }

        public IServiceProvider Services { get; private set; } = null!;

        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        /// <summary>What Android calls once the process starts: builds the app and makes its Application.</summary>
        public virtual void OnCreate()
        {
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }
}
